/*
 * Tests the cheque list and card through the UI against the test web server. The local
 * PickCustomer opens the customer help popup from the card's cariY.png button, lists every offered
 * customer and taps the one with the given code, returning the rows offered. NewCheque fills in a
 * card, saves it, waits for its id and returns to the list. Refresh reloads and filters the list
 * and waits for a row count. The tests check the customer field, adding, searching, editing and
 * deleting, and that deleting needs a right.
 */
using System.Linq;
using ObsaLor.Models;
using ObsaLor.Views.Check;
using ObsaLor.Views.Customer;
using ObsaLor.WebApi;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace ObsaLor.Tests
{
    public class CheckTests : AppTest
    {
        CekSenetKart[] Cheques(CheckListPage page) => Rows<CekSenetKart>(page, "lstCek");

        CheckListPage OpenCheques(string code = "admin")
        {
            SignIn(code);
            return Open<CheckListPage>("Çek İşlemleri");
        }

        Cari[] PickCustomer(CheckIOPage card, string kod)
        {
            Tap(App.Run(() => Find<Button>(card).Single(b => (b.ImageSource as FileImageSource)?.File == "cariY.png")));
            var help = Popup<CustomerHelpPage>();
            // An empty search lists every offered customer before the wait for the wanted code.
            Search(help, "scbAra", "");
            Until(() => Rows<Cari>(help, "lstCariler").Any(c => c.Kod == kod));
            var rows = Rows<Cari>(help, "lstCariler");
            TapRow(help, "lstCariler", rows.Single(c => c.Kod == kod));
            return rows;
        }

        void NewCheque(CheckListPage page, string seriNo, string kod, string tutar)
        {
            Toolbar(page, "yeni.png");
            var card = On<CheckIOPage>();
            Type(card, "txtSeriNo", seriNo);
            Type(card, "txtBanka", "ZİRAAT BANKASI");
            Type(card, "txtTutar", tutar);
            PickCustomer(card, kod);
            Toolbar(card, "Apply.png");
            // txtId leaves "0" once the save assigns an id.
            Until(() => View<Entry>(card, "txtId").Text != "0");
            App.Run(() => card.Navigation.PopAsync());
            On<CheckListPage>();
        }

        void Refresh(CheckListPage page, int count, string text = "")
        {
            Toolbar(page, "refresh.png");
            // An empty text clears the filter.
            Search(page, "scbAra", text);
            Until(() => Cheques(page).Length == count);
        }

        [Fact]
        public void ChoosingACustomerFillsTheCallersField()
        {
            var page = OpenCheques();
            Toolbar(page, "yeni.png");
            var card = On<CheckIOPage>();

            var offered = PickCustomer(card, "C002");

            // The card shows the customer as id, two bars and name, and the help popup is closed.
            Until(() => View<Label>(card, "txtCariHesap").Text == "2||BETA TİCARET");
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // Three customers, C001 to C003, are offered: the same three the customer list shows.
            Assert.Equal(new[] { "C001", "C002", "C003" }, offered.Select(c => c.Kod));
        }

        [Fact]
        public void AddListSearchEditAndDeleteCheques()
        {
            var page = OpenCheques();
            Toolbar(page, "yeni.png");
            var card = On<CheckIOPage>();
            Toolbar(card, "Apply.png");
            // Saving an empty card stops at the missing serial number.
            Assert.Equal("Seri No Boş Olamaz", App.Answer("Tamam").Message);
            App.Run(() => card.Navigation.PopAsync());
            On<CheckListPage>();

            NewCheque(page, "A-1001", "C001", "1500");
            Until(() => Cheques(page).Length == 1);
            NewCheque(page, "A-1002", "C003", "250");
            NewCheque(page, "A-1003", "C003", "75");
            // ÇINAR matches the two cheques of C003; the empty search brings back all three, in
            // the order they were added.
            Refresh(page, 2, "ÇINAR");
            Refresh(page, 3);
            Assert.Equal(new[] { ("A-1001", "ALFA GIDA SANAYİ LTD. ŞTİ.", 1500d), ("A-1002", "ÇINAR MARKET", 250d), ("A-1003", "ÇINAR MARKET", 75d) },
                Cheques(page).Select(c => (c.a_serino, c.a_cariAdi, c.a_tutar)));

            RowAction(page, "lstCek", Cheques(page)[0], "Duzelt");
            card = On<CheckIOPage>();
            Until(() => View<Entry>(card, "txtSeriNo").Text == "A-1001");
            Assert.Equal("1||ALFA GIDA SANAYİ LTD. ŞTİ.", View<Label>(card, "txtCariHesap").Text);
            Type(card, "txtTutar", "1750");
            Toolbar(card, "Apply.png");
            var store = WebApiServer.Store(Server);
            // Editing changes the first stored cheque in place, so the count stays three.
            Until(() => store.Cekler[0].a_tutar == 1750);
            App.Run(() => card.Navigation.PopAsync());
            Until(() => Cheques(page).FirstOrDefault()?.a_tutar == 1750);
            Assert.Equal(3, store.Cekler.Count);

            // Deleting the second row asks for confirmation and removes A-1002 from the store.
            RowAction(page, "lstCek", Cheques(page)[1], "Sil");
            Assert.Equal("Seçilen Kaydı Silmek İstiyormusunuz?", App.Answer("Evet").Message);
            Until(() => Cheques(page).Length == 2);
            Assert.Equal(new[] { "A-1001", "A-1003" }, store.Cekler.Select(c => c.a_serino));
        }

        [Fact]
        public void DeleteNeedsTheRight()
        {
            // kisitli may add a cheque but not delete it.
            var page = OpenCheques("kisitli");
            NewCheque(page, "A-1001", "C001", "1500");
            Refresh(page, 1);
            RowAction(page, "lstCek", Cheques(page)[0], "Sil");
            Assert.Equal("Silme yetkiniz yoktur", App.Answer("Tamam").Message);
            Assert.Single(WebApiServer.Store(Server).Cekler);
        }
    }
}
