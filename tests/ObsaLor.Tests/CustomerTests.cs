/*
 * Tests the customer card list, card, statement and mailing through the UI against the test web
 * server, checking the server's store after each step. OpenCustomers signs in, opens the list,
 * refreshes with an empty search and waits for rows. Action finds a row by code and runs one of
 * its row actions. The tests cover branch filtering, adding and editing, refusals for a restricted
 * user, deletion with its log entry, a statement with a running balance and its mail, and how
 * server refusals are shown.
 */
using System;
using System.IO;
using System.Linq;
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Customer;
using ObsaLor.WebApi;
using Xamarin.Forms;
using Xunit;

namespace ObsaLor.Tests
{
    public class CustomerTests : AppTest
    {
        ErpStore Store => WebApiServer.Store(Server);

        CustomerPage OpenCustomers(string code = "admin")
        {
            SignIn(code);
            var page = Open<CustomerPage>("Cari Kartları");
            Toolbar(page, "refresh.png");
            Search(page, "scbAra", "");
            // Waiting for rows makes sure the list has loaded before a test reads it.
            Until(() => Rows<Cari>(page, "lstCariler").Length > 0);
            return page;
        }

        Cari[] Rows(CustomerPage page) => Rows<Cari>(page, "lstCariler");

        void Action(CustomerPage page, string kod, string action) =>
            RowAction(page, "lstCariler", Rows(page).Single(c => c.Kod == kod), action);

        [Fact]
        public void SearchListsOnlyTheUsersBranches()
        {
            var page = OpenCustomers();
            // Three of the store's four cards are listed.
            Assert.Equal(new[] { "C001", "C002", "C003" }, Rows(page).Select(c => c.Kod));

            Toolbar(page, "refresh.png");
            Search(page, "scbAra", "GIDA");
            Until(() => Rows(page).Length == 1);
            Assert.Equal("C001", Rows(page)[0].Kod);
        }

        [Fact]
        public void AddThenEditThroughTheCard()
        {
            var page = OpenCustomers();
            Toolbar(page, "yeni.png");
            var card = On<CustomerIOPage>();
            Type(card, "txtAdi", "YENİ MÜŞTERİ");
            Toolbar(card, "Apply.png");
            // Saving with a name but no code is refused.
            Assert.Equal("Cari Kodu Boş Olamaz", App.Answer("Tamam").Message);
            Type(card, "txtKod", "C005");
            Pick(card, "pckUlke", "ALMANYA");
            Pick(card, "pckSehir", "MÜNİH");
            Toolbar(card, "Apply.png");
            Until(() => View<Label>(card, "txtId").Text == "5");
            var added = Store.Cari(5);
            // Picking ALMANYA stores FaturaUlke 80; the city is stored by name, and SubeId is 1.
            Assert.Equal(("C005", 80, "MÜNİH", 1), (added.Kod, added.FaturaUlke, added.FaturaSehir, added.SubeId));

            App.Run(() => page.Navigation.PopAsync());
            On<CustomerPage>();
            // C002's stored country is none of the loaded ones: the card still loads.
            Store.Cari(2).FaturaUlke = 0;
            Action(page, "C002", "Duzelt");
            card = On<CustomerIOPage>();
            Until(() => View<Entry>(card, "txtKod").Text == "C002");
            Assert.Equal("ANKARA", App.Run(() => View<Picker>(card, "pckSehir").SelectedItem));
            Type(card, "txtAdi", "BETA TİCARET A.Ş.");
            Toolbar(card, "Apply.png");
            Until(() => Store.Cari(2).Adi == "BETA TİCARET A.Ş.");
            var edited = Store.Cari(2);
            // Saving replaces the 0 with 217 and keeps the count at 5, so the edit added no card.
            Assert.Equal(("C002", 217, "ANKARA", 5), (edited.Kod, edited.FaturaUlke, edited.FaturaSehir, Store.Cariler.Count));
        }

        [Fact]
        public void UserWithoutRightsIsRefused()
        {
            var page = OpenCustomers("kisitli");
            Toolbar(page, "yeni.png");
            // kisitli is refused adding, editing and deleting, each with its own alert, and the
            // store keeps its four cards.
            Assert.Equal("Cari kart ekleme yetkiniz yoktur", App.Answer("Tamam").Message);
            Action(page, "C001", "Duzelt");
            Assert.Equal("Cari kart düzeltme yetkiniz yoktur", App.Answer("Tamam").Message);
            Action(page, "C001", "Sil");
            Assert.Equal("Cari kart silme yetkiniz yoktur", App.Answer("Tamam").Message);
            Assert.Equal(4, Store.Cariler.Count);
        }

        [Fact]
        public void DeleteAsksRemovesTheRowAndLogsIt()
        {
            var page = OpenCustomers();
            Action(page, "C003", "Sil");
            // Answering Hayır keeps all three rows.
            Assert.Equal("Seçilen Kaydı Silmek İstiyormusunuz?", App.Answer("Hayır").Message);
            Assert.Equal(3, Rows(page).Length);

            Action(page, "C003", "Sil");
            App.Answer("Evet");
            Until(() => Rows(page).Length == 2 && Store.SilLoglar.Count == 1);
            SilLog log = Store.SilLoglar[0];
            // The log records system, action, the card's id, code and name, and UserId 1; its
            // notes carry the card's tax number.
            Assert.Equal(("Cari Kartı", "Silindi", 3, "C003", "ÇINAR MARKET", 1), (log.Sistem, log.Islem, log.Id, log.Kod, log.Ad, log.UserId));
            Assert.Contains("Vergi No   : 3333333333", log.Notlar);
        }

        [Fact]
        public void StatementListsMovementsWithRunningBalanceAndMailsIt()
        {
            // KasaDB is used before signing in, so it is pointed at the test server first.
            General.WebApiAdress = Address;
            // Movements for customer 1, one per day: Tur 30 for 500 two days ago, then Tur 29 for
            // 200 and for 450.
            foreach (var (tur, gun, tutar) in new[] { (30, -2, 500d), (29, -1, 200d), (29, 0, 450d) })
                Assert.True(new KasaDB().Save(new Kasa { Tur = tur, CariId = 1, KasaId = 1, Tarih = DateTime.Today.AddDays(gun), Tutar = tutar }).Result.sonuc);

            var page = OpenCustomers();
            Action(page, "C001", "Ekstre");
            Assert.Equal("Ekstre Almak İstiyormusunuz?", App.Answer("Evet").Message);
            var ekstre = On<CustomerEkstrePage>();
            Until(() => Rows<CariEkstre>(ekstre, "lstEkstre").Length == 3);
            // Running balance: 500 on side B, less 200 is 300 B, less 450 is −150, shown as 150 on
            // side A.
            Assert.Equal(new[] { (500d, "B"), (300d, "B"), (150d, "A") },
                Rows<CariEkstre>(ekstre, "lstEkstre").Select(e => (e.Bakiye, e.Tur)));

            TapText(ekstre, "Mail Gonder");
            Dialog sent = App.Answer("Tamam");
            Assert.Equal(("Bilgi", "Ekstre alfa@example.com adresine gönderildi."), (sent.Title, sent.Message));
            // The mail is written as a single file in the store's outbox, with the balance in
            // comma-decimal form.
            string mail = File.ReadAllText(Directory.GetFiles(Store.OutboxPath).Single());
            Assert.Contains("To: alfa@example.com", mail);
            Assert.Contains("Bakiye: 150,00 A", mail);
        }

        [Fact]
        public void ServerRefusalsShowItsReasonAndLogNothing()
        {
            var page = OpenCustomers();
            Action(page, "C002", "Ekstre");
            App.Answer("Evet");
            TapText(On<CustomerEkstrePage>(), "Mail Gonder");
            Dialog d = App.Answer("Tamam");
            // C002 has no mail address, so the server refuses and its message is shown under Hata.
            Assert.Equal(("Hata", "BETA TİCARET için e-posta adresi tanımlı değil."), (d.Title, d.Message));
            TapText(Current, "Vazgeç");
            On<CustomerPage>();

            // Another device deleted C002 meanwhile.
            lock (Store) Store.Cariler.RemoveAll(c => c.Kod == "C002");
            Action(page, "C002", "Sil");
            App.Answer("Evet");
            d = App.Answer("Tamam");
            Assert.Equal(("Hata", "Kayıt bulunamadı"), (d.Title, d.Message));
            // The row stays in the list and no deletion is logged.
            Assert.Equal(3, Rows(page).Length);
            Assert.Empty(Store.SilLoglar);
            Action(page, "C002", "Duzelt");
            // Editing the missing card gives a different message from deleting it.
            Assert.Equal("İstenilen kayıt bulunamadı", App.Answer("Tamam").Message);
        }
    }
}
