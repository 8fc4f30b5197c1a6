/*
 * Tests the cash-box screens through the UI against the test web server, checking the list and the
 * server's store. Enter opens the entry page from a toolbar button, fills in customer, box and
 * amount and applies at once, so alerts can be read straight after it. Back waits for the id the
 * save assigns and pops to the list. The tests cover listing, editing and deleting, the order of
 * entry alerts, updating on a second save, and what a restricted user sees and may do.
 */
using System;
using System.Linq;
using ObsaLor.Models;
using ObsaLor.Views.Cash;
using ObsaLor.WebApi;
using Xamarin.Forms;
using Xunit;

namespace ObsaLor.Tests
{
    public class CashTests : AppTest
    {
        ErpStore Db => WebApiServer.Store(Server);
        string Id(Page io) => App.Run(() => View<Entry>(io, "txtId").Text);

        CashIOPage Enter(string toolbar, string cari, string kasa, string tutar)
        {
            Toolbar(On<CashPage>(), toolbar);
            var io = On<CashIOPage>();
            PickCustomer(io, cari);
            // A null kasa leaves the box unpicked to bring up its alert.
            if (kasa != null) Pick(io, "pckKasa", kasa);
            Type(io, "txtTutar", tutar);
            Toolbar(io, "Apply.png");
            return io;
        }

        void Back(Page io)
        {
            Until(() => Id(io) != "0");
            App.Run(() => io.Navigation.PopAsync());
        }

        [Fact]
        public void CollectionAndPaymentAreListedEditedAndDeleted()
        {
            SignIn();
            var cash = Open<CashPage>("Kasa İşlemleri");
            Back(Enter("Tahsilat", "BETA", "MERKEZ KASA", "150"));
            Back(Enter("Ödeme", "ÇINAR", "DÖVİZ KASASI", "75"));
            Until(() => Rows<Kasa>(cash, "lstKasa").Length == 2);
            var rows = Rows<Kasa>(cash, "lstKasa");
            // Tahsilat is listed as Kasa Tahsilat and Ödeme as Kasa Tediye.
            Assert.Equal(new[] { "Kasa Tahsilat", "Kasa Tediye" }, rows.Select(r => r.IslemTuru));
            Assert.Equal(new[] { "BETA TİCARET", "ÇINAR MARKET" }, rows.Select(r => r.CariAdi));

            RowAction(cash, "lstKasa", rows[1], "Duzelt");
            var io = On<CashIOPage>();
            Until(() => App.Run(() => View<Entry>(io, "txtTutar").Text) == "75");
            Assert.Equal("DÖVİZ KASASI", App.Run(() => View<Picker>(io, "pckKasa").SelectedItem));
            Type(io, "txtTutar", "80");
            Toolbar(io, "Apply.png");
            Back(io);
            // This wait on the list confirms that the edited amount of 80 was stored.
            Until(() => Rows<Kasa>(cash, "lstKasa").Select(r => r.Tutar).SequenceEqual(new[] { 150.0, 80 }));
            // The edited payment keeps Tur 30, customer 3 and box 2 as the last store row.
            Assert.Equal((30, 3, 2), Db.KasaHareketleri.Select(k => (k.Tur, k.CariId, k.KasaId)).Last());

            RowAction(cash, "lstKasa", Rows<Kasa>(cash, "lstKasa")[0], "Sil");
            App.Answer("Evet");
            Until(() => Rows<Kasa>(cash, "lstKasa").Length == 1 && Db.SilLoglar.Count == 1);
            // One log entry for the deleted collection; its Kod here is 29-000001 for Tur 29 and
            // Id 1.
            Assert.Equal((29, 1, "Kasa Tahsilat", "29-000001"), Db.SilLoglar.Select(l => (l.Tur, l.Id, l.Ad, l.Kod)).Single());
            Assert.Equal(30, Db.KasaHareketleri.Single().Tur);
        }

        [Fact]
        public void EntryAlertsTheUsersBoxesAndSavingAgainUpdates()
        {
            SignIn();
            Toolbar(Open<CashPage>("Kasa İşlemleri"), "Ödeme");
            var io = On<CashIOPage>();
            Toolbar(io, "Apply.png");
            // With nothing filled in, the customer alert comes first.
            Assert.Equal("Cari Hesap Boş Olamaz", App.Answer("Tamam").Message);
            // The box picker offers both boxes, in this order.
            Assert.Equal(new[] { "MERKEZ KASA", "DÖVİZ KASASI" }, App.Run(() => View<Picker>(io, "pckKasa").Items.ToArray()));
            App.Run(() => io.Navigation.PopAsync());

            io = Enter("Ödeme", "BETA", null, "10");
            Assert.Equal("Kasa Seçiniz", App.Answer("Tamam").Message);
            Pick(io, "pckKasa", "MERKEZ KASA");
            // Here an empty amount gives Tutar Bilgisi Giriniz, the message the bank page uses for
            // a non-numeric one.
            Type(io, "txtTutar", "");
            Toolbar(io, "Apply.png");
            Assert.Equal("Tutar Bilgisi Giriniz", App.Answer("Tamam").Message);
            Type(io, "txtTutar", "10");
            Toolbar(io, "Apply.png");
            Until(() => Id(io) != "0");
            // A second Apply on the same page after the id is set updates the stored row: the
            // store still holds one row, now with 12.
            Type(io, "txtTutar", "12");
            Toolbar(io, "Apply.png");
            Until(() => Db.KasaHareketleri.Single().Tutar == 12);
        }

        [Fact]
        public void ListShowsTheUsersBranchesSearchesAndDeleteNeedsTheRight()
        {
            // Three rows on branches 1 and 2 are seeded straight into the store before kisitli
            // signs in, and kisitli is shown two of them.
            foreach (var (tur, cari, sube) in new[] { (29, 2, 1), (30, 1, 1), (29, 4, 2) })
                Db.KasaHareketleri.Add(new Kasa { Tur = tur, Id = Db.KasaHareketleri.Count + 1, CariId = cari, SubeId = sube, Tarih = DateTime.Today, Tutar = 5 });
            SignIn("kisitli");
            var cash = Open<CashPage>("Kasa İşlemleri");
            Until(() => Rows<Kasa>(cash, "lstKasa").Length == 2);
            Toolbar(cash, "refresh.png");
            // GIDA narrows the two rows to one; YOK matches none, but the search bar stays
            // visible.
            Search(cash, "scbAra", "GIDA");
            Until(() => Rows<Kasa>(cash, "lstKasa").Length == 1);
            Search(cash, "scbAra", "YOK");
            Until(() => Rows<Kasa>(cash, "lstKasa").Length == 0);
            Assert.True(App.Run(() => View<SearchBar>(cash, "scbAra").IsVisible));

            Search(cash, "scbAra", "");
            Until(() => Rows<Kasa>(cash, "lstKasa").Length == 2);
            // Without the right, deletion is refused and all three stored rows remain.
            RowAction(cash, "lstKasa", Rows<Kasa>(cash, "lstKasa")[0], "Sil");
            Assert.Equal("Silme yetkiniz yoktur", App.Answer("Tamam").Message);
            Assert.Equal(3, Db.KasaHareketleri.Count);
        }
    }
}
