/*
 * Exercises the shopping basket, the stock browsers that feed it, and the order and invoice lists,
 * mixing UI steps with direct SepetDB calls. Belge prepares baskets, orders and invoices without
 * the UI, so a test can start from stored documents. Add is the UI route that picks a stock in a
 * browser and passes it on. Totals, Lines and Empty read the basket page, while Db checks what the
 * server stored. The first test follows one basket from clearing to invoicing; the second lists,
 * opens, mails and deletes documents.
 */
using System.Linq;
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Customer;
using ObsaLor.Views.Inventory;
using ObsaLor.Views.Invoice;
using ObsaLor.Views.Loading;
using ObsaLor.Views.Order;
using ObsaLor.WebApi;
using Xamarin.Forms;
using Xunit;
using static ObsaLor.Models.Fatura;
using static ObsaLor.Models.Siparis;

namespace ObsaLor.Tests
{
    public class BasketTests : AppTest
    {
        /// <summary>Fills the basket at gross prices; with a customer, makes an order or an invoice.</summary>
        internal static void Belge(bool? fatura, int cari, params (int stok, double miktar)[] satirlar)
        {
            var db = new SepetDB();
            foreach (var (id, miktar) in satirlar)
            {
                Stok s = new StokDB().Bring(id).Result;
                // The price is stored gross, FytSatis × (1 + KdvSatis / 100): a net 200 at
                // KdvSatis 18 becomes 236.
                db.Save(new Sepet { Pda = General.PDA, StokId = s, Miktar = miktar, Fiyat = s.FytSatis * (1 + s.KdvSatis / 100) }).Wait();
            }
            string k = General.PDA + "|";
            // cari 0 skips choosing a customer and a null fatura skips making a document, leaving
            // only a filled basket; every call is waited on, so the steps run in this order.
            if (cari != 0) db.Customer(k + cari + "|1").Wait();
            if (fatura != null) (fatura.Value ? db.Invoice(k + 1) : db.Order(k + 1)).Wait();
        }

        ErpStore Db => WebApiServer.Store(Server);
        string Text(Element p, string n) => App.Run(() => View<Label>(p, n).Text);
        /// <summary>
        /// Compares lblAra, lblIsk, lblKdv and lblTutar, in that order, with the given values
        /// formatted as currency ("C") in the current culture.
        /// </summary>
        void Totals(Element p, params double[] v) =>
            Assert.Equal(v.Select(x => x.ToString("C")), new[] { "lblAra", "lblIsk", "lblKdv", "lblTutar" }.Select(n => Text(p, n)));
        Sepet[] Lines(Page p) => Rows<Sepet>(p, "lstStoklar");
        bool Empty(Element p) => App.Run(() => View<StackLayout>(p, "sl_UrunYok").IsVisible);

        /// <summary>
        /// Searches the browser, taps the stock with the given code, waits until its popup shows
        /// that code, confirms with btnSec and then presses button on the follow-up popup.
        /// </summary>
        void Add(Page list, string search, string bar, string kod, string button)
        {
            Search(list, bar, search);
            Until(() => Rows<Stok>(list, "lstStoklar").Any());
            TapRow(list, "lstStoklar", Rows<Stok>(list, "lstStoklar").Single(s => s.Kod == kod));
            var io = Popup<InventoryListIOPage>();
            Until(() => Text(io, "txtKod") == kod);
            Tap(io, "btnSec");
            TapText(Popup<LoadingOrderPage>(), button);
        }

        [Fact]
        public void BasketIsClearedFilledFromBothBrowsersEditedAndInvoicedToTheChosenCustomer()
        {
            SignIn();
            // A line of stock 2 gives Temizle something to clear.
            Belge(null, 0, (2, 1));
            // ST001 was saved with no sale currency.
            Db.Stok(1).SFiyatKurId = 0;
            var sepet = Open<OrderPage>("Alışveriş Sepeti");
            Until(() => Lines(sepet).Length == 1);
            TapText(sepet, "Temizle");
            App.Answer("Evet");
            Until(() => Empty(sepet));
            TapText(sepet, "Alışverişe devam et");
            Add(On<InventoryListPage>(), "", "scbAra", "ST001", "Alışverişe Devam");
            // With the setting "toz" finds "Toz Deterjan".
            App.Run(() => Application.Current.Properties["CaseInsensitive"] = true);
            var gezgin = Open<InventoryMovementGezgin>("Stok Gezgini");
            Toolbar(gezgin, "refresh.png");
            Add(gezgin, "toz", "sbcAra", "ST003", "Sepete Git");
            sepet = On<OrderPage>();
            Until(() => Lines(sepet).Length == 2);
            // ST001 at 200 and ST003 at 250 make 450; VAT 81 is 18% of that, and 450 + 81 = 531.
            Totals(sepet, 450, 0, 81, 531);
            TapText(sepet, "Fatura Oluştur");
            Assert.Equal("Lütfen cari hesap seçiniz", App.Answer("Tamam").Message);

            // The customer button is found by its cariY.png image.
            Tap(App.Run(() => Find<Button>(sepet).Single(b => (b.ImageSource as FileImageSource)?.File == "cariY.png")));
            var cariler = Popup<CustomerHelpPage>();
            Search(cariler, "scbAra", "ALFA");
            Until(() => Rows<Cari>(cariler, "lstCariler").Length == 1);
            TapRow(cariler, "lstCariler", Rows<Cari>(cariler, "lstCariler")[0]);
            Until(() => Text(sepet, "txtCariHesap") == "1 || ALFA GIDA SANAYİ LTD. ŞTİ.");
            // A line's popup closed while the basket still reloads: the buttons work on.
            lock (Db)
            {
                TapRow(sepet, "lstStoklar", Lines(sepet)[0]);
                Popup<InventoryListIOPage>();
                App.Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());
                TapText(sepet, "Fatura Oluştur");
                Assert.Equal("Tüm Sepeti Faturalandırmak İstiyormusunuz?", App.Answer("Hayır").Message);
            }

            TapRow(sepet, "lstStoklar", Lines(sepet)[0]);
            var satir = Popup<InventoryListIOPage>();
            // An empty quantity confirmed with Completed brings an alert titled Hata.
            Type(satir, "txtSMiktar", "");
            App.Run(() => View<Entry>(satir, "txtSMiktar").SendCompleted());
            Assert.Equal("Hata", App.Answer("Tamam").Title);
            Type(satir, "txtSMiktar", "2");
            Type(satir, "txtIskonto", "10");
            Tap(satir, "btnSec2");
            // ST001 is 200 net: 400 for two, 40 off, VAT 64.8 on 360; ST003 adds 250 and VAT 45.
            Until(() => Text(sepet, "lblTutar") == 719.8.ToString("C"));
            // 650 = 400 + 250, VAT 109.8 = 64.8 + 45, and 650 − 40 + 109.8 = 719.8.
            Totals(sepet, 650, 40, 109.8, 719.8);
            RowAction(sepet, "lstStoklar", Lines(sepet)[1], "Sil");
            App.Answer("Evet");
            Until(() => Lines(sepet).Length == 1);
            // Removing ST003 leaves only the ST001 figures: 400 − 40 + 64.8 = 424.8.
            Totals(sepet, 400, 40, 64.8, 424.8);

            TapText(sepet, "Fatura Oluştur");
            App.Answer("Evet");
            Until(() => Empty(sepet));
            // Invoicing empties the basket and stores one invoice for the full total, which
            // customer 1's balance also shows; ST001's computed MiktarK is then 98.
            Assert.Equal(424.8, Assert.Single(Db.Faturalar).Tutar, 6);
            Assert.Equal(424.8, Db.Hesapla(Db.Cari(1)).Bakiye, 6);
            Assert.Equal(98, Db.Hesapla(Db.Stok(1)).MiktarK);
        }

        [Fact]
        public void OrderMadeAndInvoicesAreListedOpenedAndDeletedFromTheServer()
        {
            SignIn();
            // Seeds an order for customer 3, invoices for customers 2 and 3, and a two-line basket
            // for customer 1 that the UI turns into the second order.
            Belge(false, 3, (4, 1));
            Belge(true, 2, (1, 1), (3, 2));
            Belge(true, 3, (2, 1));
            Belge(null, 1, (1, 2), (2, 1));
            var sepet = Open<OrderPage>("Alışveriş Sepeti");
            Until(() => Lines(sepet).Length == 2);
            TapText(sepet, "Siparis Oluştur");
            App.Answer("Evet");
            Until(() => Empty(sepet));

            var liste = Open<OrderListPage>("Sipariş Listesi");
            Until(() => Rows<WSMaster>(liste, "lstSiparis").Length == 2);
            WSMaster siparis = Rows<WSMaster>(liste, "lstSiparis").Single(s => s.CariId == 1);
            TapRow(liste, "lstSiparis", siparis);
            var detay = On<OrderIOPage>();
            Until(() => Rows<WSDetay>(detay, "lstStoklar").Length == 2);
            // Two ST001 at 236 make 472, which leaves 64.90 for the stock 2 line; the detail page
            // shows two decimals and no currency sign.
            Assert.Equal("536.90", Text(detay, "lblTutar"));
            Tap(detay, "btnMail");
            // The confirmation names the order id and customer 1's mail address.
            Assert.Equal("Sipariş " + siparis.Id + " alfa@example.com adresine gönderildi.", App.Answer("Tamam").Message);
            App.Run(() => detay.Navigation.PopAsync());
            RowAction(liste, "lstSiparis", siparis, "Sil");
            App.Answer("Evet");
            Until(() => Rows<WSMaster>(liste, "lstSiparis").Length == 1);
            // Only the seeded order of customer 3 remains.
            Assert.Equal(3, Assert.Single(Db.Siparisler).CariId);

            var faturalar = Open<InvoiceListPage>("Fatura Listesi");
            Until(() => Rows<WFMaster>(faturalar, "lstFaturalar").Length == 2);
            WFMaster fatura = Rows<WFMaster>(faturalar, "lstFaturalar").Single(f => f.CariId == 2);
            TapRow(faturalar, "lstFaturalar", fatura);
            detay = On<OrderIOPage>();
            Until(() => Rows<WFDetay>(detay, "lstStoklar").Length == 2);
            // ST001 at 236 plus two ST003 at 295 (250 plus VAT 45): 236 + 590 = 826.
            Assert.Equal("826.00", Text(detay, "lblTutar"));
            App.Run(() => detay.Navigation.PopAsync());
            RowAction(faturalar, "lstFaturalar", fatura, "Sil");
            App.Answer("Evet");
            // Deleting an invoice asks first, then confirms with Kayıt Silindi.
            Assert.Equal("Kayıt Silindi", App.Answer("Tamam").Message);
            Assert.DoesNotContain(Db.Faturalar, f => f.Id == fatura.Id);
        }
    }
}
