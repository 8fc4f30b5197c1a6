using System.Linq;
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Customer;
using ObsaLor.Views.Inventory;
using ObsaLor.Views.Invoice;
using ObsaLor.Views.Loading;
using ObsaLor.Views.Order;
using ObsaLor.WebApi;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static ObsaLor.Models.Fatura;
using static ObsaLor.Models.Siparis;

namespace ObsaLor.Tests
{
    public class BasketTests : AppTest
    {
        /// <summary>Puts lines in the signed-in user's basket at the card's gross price, as the add button does.</summary>
        internal static void Sepete(params (int stok, double miktar)[] satirlar)
        {
            var stoklar = new StokDB().List().Result;
            foreach (var (id, miktar) in satirlar)
            {
                Stok s = stoklar.Single(x => x.Id == id);
                double fiyat = s.FytSatis * (1 + s.KdvSatis / 100);
                Assert.True(new SepetDB().Save(new Sepet { Pda = General.PDA, StokId = s, Miktar = miktar, Fiyat = fiyat, Tutar = fiyat * miktar }).Result.sonuc);
            }
        }

        /// <summary>Turns such a basket into an order or an invoice for the customer.</summary>
        internal static void Belge(bool fatura, int cari, params (int stok, double miktar)[] satirlar)
        {
            Sepete(satirlar);
            var db = new SepetDB();
            Assert.True(db.Customer(General.PDA + "|" + cari + "|1").Result.sonuc);
            Assert.True((fatura ? db.Invoice(General.PDA + "|1") : db.Order(General.PDA + "|1")).Result.sonuc);
        }

        string Text(Element page, string label) => App.Run(() => View<Label>(page, label).Text);

        string[] Totals(Element page) => new[] { "lblAra", "lblIsk", "lblKdv", "lblTutar" }.Select(l => Text(page, l)).ToArray();

        static string[] Money(params double[] values) => values.Select(v => v.ToString("C")).ToArray();

        bool BasketEmpty(Element page) => App.Run(() => View<StackLayout>(page, "sl_UrunYok").IsVisible);

        [Fact]
        public void ProductsFromBothBrowsersReachTheBasketWhichIsCleared()
        {
            SignIn();
            var urunler = Open<InventoryListPage>("Ürün Gezgini");
            Search(urunler, "scbAra", "");
            Until(() => Rows<Stok>(urunler, "lstStoklar").Length == 4);
            TapRow(urunler, "lstStoklar", Rows<Stok>(urunler, "lstStoklar")[0]);
            var urun = Popup<InventoryListIOPage>();
            Until(() => Text(urun, "txtFiyat") == "236.00 TL");
            Tap(urun, "btnSec");
            var eklendi = Popup<LoadingOrderPage>();
            Assert.Equal("SİYAH ÇAY 1 KG", Text(eklendi, "lblStok1"));
            Assert.Equal(" 1 ADET * 236.00", Text(eklendi, "lblStok2"));
            TapText(eklendi, "Alışverişe Devam");
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            // Stok Gezgini searches without regard to case when the setting says so: "toz" finds "Toz Deterjan".
            App.Run(() => Application.Current.Properties["CaseInsensitive"] = true);
            var gezgin = Open<InventoryMovementGezgin>("Stok Gezgini");
            Toolbar(gezgin, "refresh.png");
            Search(gezgin, "sbcAra", "toz");
            Until(() => Rows<Stok>(gezgin, "lstStoklar").Length == 1);
            TapRow(gezgin, "lstStoklar", Rows<Stok>(gezgin, "lstStoklar")[0]);
            urun = Popup<InventoryListIOPage>();
            Until(() => Text(urun, "txtKod") == "ST003");
            Tap(urun, "btnSec");
            TapText(Popup<LoadingOrderPage>(), "Sepete Git");

            var sepet = On<OrderPage>();
            Until(() => Rows<Sepet>(sepet, "lstStoklar").Length == 2);
            Assert.Equal(new[] { "ST001", "ST003" }, Rows<Sepet>(sepet, "lstStoklar").Select(s => s.StokId.Kod));
            Assert.Equal(Money(450, 0, 81, 531), Totals(sepet));

            TapText(sepet, "Temizle");
            App.Answer("Evet");
            Until(() => BasketEmpty(sepet));
            Assert.Empty(WebApiServer.Store(Server).Sepetler);
        }

        [Fact]
        public void LineIsEditedAndDeletedAndTheBasketInvoicedToTheChosenCustomer()
        {
            SignIn();
            Sepete((1, 1), (3, 1));
            var sepet = Open<OrderPage>("Alışveriş Sepeti");
            Until(() => Rows<Sepet>(sepet, "lstStoklar").Length == 2);
            TapText(sepet, "Fatura Oluştur");
            Assert.Equal("Lütfen cari hesap seçiniz", App.Answer("Tamam").Message);

            Tap(App.Run(() => Find<Button>(sepet).Single(b => (b.ImageSource as FileImageSource)?.File == "cariY.png")));
            var cariler = Popup<CustomerHelpPage>();
            Search(cariler, "scbAra", "ALFA");
            Until(() => Rows<Cari>(cariler, "lstCariler").Length == 1);
            TapRow(cariler, "lstCariler", Rows<Cari>(cariler, "lstCariler")[0]);
            Until(() => Text(sepet, "txtCariHesap") == "1 || ALFA GIDA SANAYİ LTD. ŞTİ.");

            TapRow(sepet, "lstStoklar", Rows<Sepet>(sepet, "lstStoklar")[0]);
            var satir = Popup<InventoryListIOPage>();
            Assert.Equal("236", App.Run(() => View<Entry>(satir, "txtFiyat2").Text));
            Type(satir, "txtSMiktar", "2");
            Type(satir, "txtIskonto", "10");
            Tap(satir, "btnSec2");
            // Net 200 a unit: 400 in all, 10% off is 40, VAT on 360 is 64.8; ST003 adds 250 net and 45 VAT.
            Until(() => Text(sepet, "lblTutar") == 719.8.ToString("C"));
            Assert.Equal(Money(650, 40, 109.8, 719.8), Totals(sepet));

            RowAction(sepet, "lstStoklar", Rows<Sepet>(sepet, "lstStoklar")[1], "Sil");
            App.Answer("Evet");
            Until(() => Rows<Sepet>(sepet, "lstStoklar").Length == 1);
            Assert.Equal(Money(400, 40, 64.8, 424.8), Totals(sepet));

            TapText(sepet, "Fatura Oluştur");
            App.Answer("Evet");
            Until(() => BasketEmpty(sepet));
            var db = WebApiServer.Store(Server);
            Assert.Equal(424.8, Assert.Single(db.Faturalar).Tutar, 6);
            Assert.Equal(424.8, db.Hesapla(db.Cari(1)).Bakiye, 6);
            Assert.Equal(98, db.Hesapla(db.Stok(1)).MiktarK);
        }

        [Fact]
        public void OrderMadeInTheBasketIsListedOpenedMailedAndDeleted()
        {
            SignIn();
            Belge(false, 3, (4, 1));
            Sepete((1, 2), (2, 1));
            Assert.True(new SepetDB().Customer(General.PDA + "|1|1").Result.sonuc);
            var sepet = Open<OrderPage>("Alışveriş Sepeti");
            Until(() => Text(sepet, "txtCariHesap") == "1 || ALFA GIDA SANAYİ LTD. ŞTİ.");
            TapText(sepet, "Siparis Oluştur");
            App.Answer("Evet");
            Until(() => BasketEmpty(sepet));

            var liste = Open<OrderListPage>("Sipariş Listesi");
            Until(() => Rows<WSMaster>(liste, "lstSiparis").Length == 2);
            WSMaster siparis = Rows<WSMaster>(liste, "lstSiparis").Single(s => s.CariId == 1);
            Assert.Equal(536.9, siparis.Tutar, 6);
            TapRow(liste, "lstSiparis", siparis);
            var detay = On<OrderIOPage>();
            Until(() => Rows<WSDetay>(detay, "lstStoklar").Length == 2);
            Assert.Equal("ALFA GIDA SANAYİ LTD. ŞTİ.", Text(detay, "txtCari"));
            Assert.Equal("536.90", Text(detay, "lblTutar"));
            Tap(detay, "btnMail");
            Assert.Equal("Sipariş " + siparis.Id + " alfa@example.com adresine gönderildi.", App.Answer("Tamam").Message);
            Assert.Single(System.IO.Directory.GetFiles(WebApiServer.Store(Server).OutboxPath));

            App.Run(() => detay.Navigation.PopAsync());
            liste = On<OrderListPage>();
            RowAction(liste, "lstSiparis", siparis, "Sil");
            App.Answer("Evet");
            Until(() => Rows<WSMaster>(liste, "lstSiparis").Length == 1);
            Assert.Equal(3, Assert.Single(WebApiServer.Store(Server).Siparisler).CariId);
        }

        [Fact]
        public void InvoiceIsListedOpenedAndDeletedFromTheServer()
        {
            SignIn();
            Belge(true, 2, (1, 1), (3, 2));
            Belge(true, 3, (2, 1));
            var liste = Open<InvoiceListPage>("Fatura Listesi");
            Until(() => Rows<WFMaster>(liste, "lstFaturalar").Length == 2);
            WFMaster fatura = Rows<WFMaster>(liste, "lstFaturalar").Single(f => f.CariId == 2);
            TapRow(liste, "lstFaturalar", fatura);
            var detay = On<OrderIOPage>();
            Until(() => Rows<WFDetay>(detay, "lstStoklar").Length == 2);
            Assert.Equal("BETA TİCARET", Text(detay, "txtCari"));
            Assert.Equal((236 + 2 * 295.0).ToString("N2"), Text(detay, "lblTutar"));

            App.Run(() => detay.Navigation.PopAsync());
            liste = On<InvoiceListPage>();
            RowAction(liste, "lstFaturalar", fatura, "Sil");
            App.Answer("Evet");
            Assert.Equal("Kayıt Silindi", App.Answer("Tamam").Message);
            Assert.Single(Rows<WFMaster>(liste, "lstFaturalar"));
            var db = WebApiServer.Store(Server);
            Assert.DoesNotContain(db.Faturalar, f => f.Id == fatura.Id);
            Assert.Equal(0, db.Hesapla(db.Cari(2)).Bakiye);
        }
    }
}
