/*
 * Drives the bank-transaction screens through the UI against the test web server, then checks both
 * the rendered list and the server's store. Enter opens the entry page from a toolbar button and
 * fills in customer, bank and amount. Save applies the entry, waits for an assigned id and pops
 * back, so each later Enter starts again from BankPage. The first test covers saving, splitting
 * into installments, editing and deleting, the second the validation alerts and installment-type
 * rules, the third a record removed from the store before it is edited.
 */
using System;
using System.Linq;
using ObsaLor.Models;
using ObsaLor.Views.Bank;
using ObsaLor.WebApi;
using Xamarin.Forms;
using Xunit;

namespace ObsaLor.Tests
{
    public class BankTests : AppTest
    {
        ErpStore Db => WebApiServer.Store(Server);
        /// <summary>
        /// Read again on every access, so each use sees the list as it is rendered now; index into
        /// it only after waiting for the expected length.
        /// </summary>
        Banka[] List => Rows<Banka>(On<BankPage>(), "lstBanka");

        BankIOPage Enter(string toolbar, string cari, string banka, string tutar)
        {
            Toolbar(On<BankPage>(), toolbar);
            var io = On<BankIOPage>();
            PickCustomer(io, cari);
            // A null banka leaves the bank unpicked, which the alert test relies on.
            if (banka != null) Pick(io, "pckBanka", banka);
            Type(io, "txtTutar", tutar);
            return io;
        }

        /// <summary>Picks by index, as Android's picker does (the type's handler sets the index itself).</summary>
        void Choose(Page page, string picker, string item) => App.Run(() =>
        {
            var p = View<Picker>(page, picker);
            p.SelectedIndex = p.Items.IndexOf(item);
        });

        void Save(Page io)
        {
            Toolbar(io, "Apply.png");
            // txtId stays "0" until the save returns an id; popping before that would leave the
            // save unchecked.
            Until(() => App.Run(() => View<Entry>(io, "txtId").Text) != "0");
            App.Run(() => io.Navigation.PopAsync());
        }

        [Fact]
        public void TransfersAndCardEntriesAreListedEditedAndDeleted()
        {
            SignIn();
            Open<BankPage>("Banka İşlemleri");
            Save(Enter("Al Havale", "BETA", "ZİRAAT BANKASI", "100"));
            Save(Enter("Gön Havale", "BETA", "İŞ BANKASI", "40"));
            Save(Enter("K.K. Alış", "ALFA", "İŞ BANKASI", "20"));
            // A card sale of 300 in three installments is listed as three rows of 100, which with
            // the three entries above makes six rows.
            var io = Enter("K.K. Satış", "ÇINAR", "ZİRAAT BANKASI", "300");
            Choose(io, "pckTaksitTur", "Kredi Kartı Taksit");
            // With ZİRAAT BANKASI picked, the installment counts offered are 2, 3 and 6.
            Assert.Equal(new[] { "2", "3", "6" }, App.Run(() => View<Picker>(io, "pckTaksit").Items.ToArray()));
            Pick(io, "pckTaksit", "3");
            Save(io);
            Until(() => List.Length == 6);
            Assert.Equal(new[] { "Alınan Havale", "Gönderilen Havale", "Kredi Kartı Alış", "Kredi Kartı Satış" }, List.Select(r => r.IslemTuru).Distinct());
            Assert.Equal(new[] { 100.0, 40, 20, 100, 100, 100 }, List.Select(r => r.Tutar));

            // Row 4 is one installment row, yet the edit page loads the whole sale: amount 300 and
            // count 3.
            RowAction(On<BankPage>(), "lstBanka", List[4], "Duzelt");
            io = On<BankIOPage>();
            Until(() => App.Run(() => View<Entry>(io, "txtTutar").Text) == "300");
            Assert.Equal("3", App.Run(() => View<Picker>(io, "pckTaksit").SelectedItem));
            Pick(io, "pckTaksit", "2");
            Type(io, "txtTutar", "500");
            Save(io);
            // Two installments of 500 replace the three rows, 500 / 2 = 250 each, so five rows
            // remain.
            Until(() => List.Select(r => r.Tutar).SequenceEqual(new[] { 100.0, 40, 20, 250, 250 }));

            RowAction(On<BankPage>(), "lstBanka", List[0], "Sil");
            App.Answer("Evet");
            Until(() => List.Length == 4);
            // List[3] is one of the two 250 rows; deleting it removes both, taking the list from
            // four rows to two, with one log entry per delete.
            RowAction(On<BankPage>(), "lstBanka", List[3], "Sil");
            App.Answer("Evet");
            Until(() => List.Length == 2 && Db.SilLoglar.Count == 2);
            Assert.Equal(new[] { 27, 65 }, Db.SilLoglar.Select(l => l.Tur));
            Assert.Equal(new[] { 28, 74 }, Db.BankaHareketleri.Select(b => b.Tur));
        }

        [Fact]
        public void EntryAlertsAndInstalmentTypeRules()
        {
            SignIn();
            Toolbar(Open<BankPage>("Banka İşlemleri"), "K.K. Satış");
            var io = On<BankIOPage>();
            Choose(io, "pckTaksitTur", "Kredi Kartı Taksit");
            // With no bank picked yet, choosing installments is reverted to index 0.
            Assert.Equal(0, App.Run(() => View<Picker>(io, "pckTaksitTur").SelectedIndex));
            App.Run(() => io.Navigation.PopAsync());

            // The alerts come one per Apply: missing bank first, then empty amount, then a
            // non-numeric amount.
            io = Enter("K.K. Satış", "BETA", null, "");
            Toolbar(io, "Apply.png");
            Assert.Equal("Banka Seçiniz", App.Answer("Tamam").Message);
            Pick(io, "pckBanka", "İŞ BANKASI");
            Toolbar(io, "Apply.png");
            Assert.Equal("Tutar Boş Olamaz", App.Answer("Tamam").Message);
            Type(io, "txtTutar", "on");
            Toolbar(io, "Apply.png");
            Assert.Equal("Tutar Bilgisi Giriniz", App.Answer("Tamam").Message);
            // With İŞ BANKASI and the amount "on", the choice is reverted again and KKTaksit stays
            // hidden; after ZİRAAT BANKASI is picked below, it sticks.
            Choose(io, "pckTaksitTur", "Kredi Kartı Taksit");
            Assert.Equal(0, App.Run(() => View<Picker>(io, "pckTaksitTur").SelectedIndex));
            Assert.False(App.Run(() => View<StackLayout>(io, "KKTaksit").IsVisible));

            // A count chosen, then the single payment chosen again: one payment is saved.
            Pick(io, "pckBanka", "ZİRAAT BANKASI");
            Choose(io, "pckTaksitTur", "Kredi Kartı Taksit");
            Pick(io, "pckTaksit", "3");
            Choose(io, "pckTaksitTur", "Kredi Kartı Tek");
            Type(io, "txtTutar", "300");
            Save(io);
            Until(() => List.Length == 1);
            // Going back to the single payment saves KKSTur 0 with a count of 1, not the 3 picked
            // before.
            Assert.Equal((0, 1), Db.BankaHareketleri.Select(b => (b.KKSTur, b.KKSTaksit)).Single());
        }

        [Fact]
        public void EditingAnEntryDeletedMeanwhileGoesBackToTheList()
        {
            // Seeded straight into the store before signing in, so the list shows it on opening.
            Db.BankaHareketleri.Add(new Banka { Tur = 27, Id = 1, CariId = 2, BankaId = 1, SubeId = 1, Tarih = DateTime.Today, Tutar = 5 });
            SignIn();
            Open<BankPage>("Banka İşlemleri");
            Until(() => List.Length == 1);
            RowAction(On<BankPage>(), "lstBanka", List[0], "Sil");
            App.Answer("Hayır");
            Assert.Single(Db.BankaHareketleri);

            // With the store emptied under the open list, editing finds nothing: an alert, then
            // the list reloads empty, and no deletion is logged.
            Db.BankaHareketleri.Clear();
            RowAction(On<BankPage>(), "lstBanka", List[0], "Duzelt");
            Assert.Equal("Kayıt bulunamadı", App.Answer("Tamam").Message);
            Until(() => List.Length == 0);
            Assert.Empty(Db.SilLoglar);
        }
    }
}
