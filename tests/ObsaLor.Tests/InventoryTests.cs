/*
 * Drives the stock card pages end to end against the test server and checks each result both on
 * screen and in the server's store. The private helpers share one flow: the card list page is
 * refreshed and searched, a row action opens the edit page, and the test waits for that page to
 * load before typing. One test then adds a card, edits an existing one, and opens that card's
 * warehouse and statement views before deleting the new card. Each step waits on a condition
 * rather than a fixed delay, because the pages load and save asynchronously.
 */
using System.Linq;
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Inventory;
using ObsaLor.WebApi;
using Xamarin.Forms;
using Xunit;

namespace ObsaLor.Tests
{
    public class InventoryTests : AppTest
    {
        /// <summary>
        /// The server's store is read directly, so assertions can check what a save actually wrote,
        /// not just what the page shows.
        /// </summary>
        ErpStore Db => WebApiServer.Store(Server);
        /// <summary>
        /// The entry's text is read inside App.Run, so the view is touched through App.Run rather
        /// than directly from the test's own thread.
        /// </summary>
        string Text(Element p, string n) => App.Run(() => View<Entry>(p, n).Text);

        /// <summary>
        /// Refreshes before searching, so the list reflects saves made on other pages before it is
        /// filtered by the text.
        /// </summary>
        InventoryPage Cards(string text)
        {
            var page = On<InventoryPage>();
            Toolbar(page, "refresh.png");
            Search(page, "scbAra", text);
            return page;
        }

        Stok[] Cards(Page page) => Rows<Stok>(page, "lstStoklar");

        /// <summary>
        /// Single throws unless exactly one listed card has the code, so the search must already
        /// have narrowed the list to a unique match.
        /// </summary>
        InventoryIOPage Edit(InventoryPage page, string kod)
        {
            RowAction(page, "lstStoklar", Cards(page).Single(s => s.Kod == kod), "Duzelt");
            var io = On<InventoryIOPage>();
            // The edit page fills its fields after it appears, so typing before the code shows up
            // could be overwritten by the load.
            Until(() => Text(io, "txtKod") == kod);
            return io;
        }

        /// <summary>Picks the currency beside a price.</summary>
        void Kur(Page io, string fiyat, string kod) => App.Run(() =>
            Find<Picker>(io).Single(p => Grid.GetRow(p) == Grid.GetRow(Find<Label>(io).Single(l => l.Text == fiyat))).SelectedItem = kod);

        [Fact]
        public void CardIsAddedEditedShownPerWarehouseAndInItsStatementAndDeleted()
        {
            SignIn();
            // The warehouse and statement checks below expect 2 units of card 1 to have left a
            // 100-unit stock, and this setup call is what provides that.
            BasketTests.Belge(true, 1, (1, 2));
            var page = Open<InventoryPage>("Stok Kartları");
            Toolbar(page, "yeni.png");
            var io = On<InventoryIOPage>();
            Type(io, "txtAdi", "YEŞİL ÇAY");
            Toolbar(io, "Apply.png");
            // Saving with no code is refused with a message, and the test answers it before
            // filling the rest of the form.
            Assert.Equal("Stok Kodu Boş Olamaz", App.Answer("Tamam").Message);
            Type(io, "txtKod", "ST009");
            Pick(io, "pckTur", "MAMUL");
            Pick(io, "pckBirim", "KG");
            foreach (var (n, g) in new[] { (1, "TEMİZLİK"), (2, "DETERJAN"), (3, "ÇAMAŞIR"), (4, "TOZ DETERJAN") })
                Pick(io, "pckGrup" + n, g);
            Type(io, "txtFytSat", "12.5");
            Kur(io, "S.Fiyat", "USD");
            Kur(io, "A.Fiyat", "EUR");
            Toolbar(io, "Apply.png");
            // The id field showing 5 means the save returned a new id after the four existing
            // cards; the store count of 5 later confirms it.
            Until(() => Text(io, "txtId") == "5");
            Stok k = Db.Stok(5);
            // The currency ids 2 and 3 are what the USD and EUR picks above are expected to store.
            Assert.Equal(("ST009", "MAMUL", "KG", 12.5, 2, 3, "TEMİZLİK|DETERJAN|ÇAMAŞIR|TOZ DETERJAN"),
                (k.Kod, k.Tur, k.Birim, k.FytSatis, k.SFiyatKurId, k.AFiyatKurId, string.Join("|", k.Grup1, k.Grup2, k.Grup3, k.Grup4)));

            App.Run(() => io.Navigation.PopAsync());
            page = Cards("ÇAY");
            // Two cards match the search text: the new card and ST001.
            Until(() => Cards(page).Length == 2);
            // ST001 was saved with no purchase currency.
            Db.Stok(1).AFiyatKurId = 0;
            io = Edit(page, "ST001");
            // The four group levels come back, each filled from the one above.
            Until(() => App.Run(() => View<Picker>(io, "pckGrup4").SelectedItem) is "SİYAH ÇAY");
            Type(io, "txtFytSat", "210");
            Toolbar(io, "Apply.png");
            Until(() => Db.Stok(1).FytSatis == 210);
            // The count stays at 5, so saving an opened card updates it in place instead of adding
            // a new one.
            Assert.Equal(5, Db.Stoklar.Count);
            Tap(io, "btnDepo");
            var depo = Popup<InventoryStorePage>();
            Until(() => Rows<StokStore>(depo, "lstEkstre").Length == 1);
            StokStore d = Rows<StokStore>(depo, "lstEkstre")[0];
            // Worked example: 100 in minus 2 out leaves 98 in the single warehouse row.
            Assert.Equal(("MERKEZ DEPO", 100.0, 2.0, 98.0), (d.Depo, d.Giren, d.Cikan, d.Kalan));
            Tap(depo, "btnVazgec");

            App.Run(() => io.Navigation.PopAsync());
            RowAction(page, "lstStoklar", Cards(page)[0], "Ekstre");
            // The statement action asks a question first; it must be answered before the statement
            // page appears.
            App.Answer("Evet");
            var ekstre = On<InventoryEkstrePage>();
            var rows = Rows<StokEkstre>(ekstre, "lstEkstre");
            // The quantity column reads 100.00 after the opening record and 98.00 after the sale,
            // matching the warehouse totals above.
            Assert.Equal(new[] { "Devir Fişi|100.00", "Satış Faturası|98.00" }, rows.Select(h => h.Evrak_Adi + "|" + h.KMik));
            Tap(ekstre, "btnVazgec");

            RowAction(page, "lstStoklar", Cards(page).Single(s => s.Kod == "ST009"), "Sil");
            App.Answer("Evet");
            // The list shrinking from 2 to 1 and one delete log appearing are awaited together,
            // since both follow the same delete.
            Until(() => Cards(page).Length == 1 && Db.SilLoglar.Count == 1);
            Assert.Null(Db.Stok(5));
            Assert.Equal(("Stok Kartı", "YEŞİL ÇAY"), (Db.SilLoglar[0].Sistem, Db.SilLoglar[0].Ad));
        }
    }
}
