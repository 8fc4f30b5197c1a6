/*
 * Covers the connection settings page and the login page. OpenLinks reaches the settings page from
 * the login page and clears any notice it raises. The tests then check which address files are
 * saved, which address sign-in really uses, and what is restored after a restart. Several tests
 * rely on an address that leads nowhere, so that a successful sign-in shows which saved setting
 * was actually used.
 */
using System.IO;
using System.Linq;
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Login;
using ObsaLor.Views.Main;
using Xamarin.Forms;
using Xunit;

namespace ObsaLor.Tests
{
    public class SignInTests : AppTest
    {
        LinksPage OpenLinks()
        {
            TapText(On<LoginPage>(), "Bağlantı");
            var links = On<LinksPage>();
            // The settings page may or may not open with a notice, so the notice is answered only
            // when one is present.
            if (App.Dialogs.Count > 0)
                App.Answer("Tamam");
            return links;
        }

        [Fact]
        public void LinksPageSavesBothAddressesAndCloses()
        {
            SaveAddress();

            // One save writes the same address into both files, and the page returns to login.
            Assert.Equal(Address, File.ReadAllText(Path.Combine(Personal, "con.txt")));
            Assert.Equal(Address, File.ReadAllText(Path.Combine(Personal, "conn.txt")));
            Assert.IsType<LoginPage>(Current);
        }

        [Fact]
        public void LinksPageRefusesAnEmptyLocalAddress()
        {
            var links = OpenLinks();
            Type(links, "txtApi2", Address);
            Tap(links, "btnKaydet");

            Assert.Equal("Local Api bilgilerini doldurunuz", App.Answer("Tamam").Message);
            Assert.IsType<LinksPage>(Current);
            // A refused save writes nothing, so no address file exists afterwards.
            Assert.False(File.Exists(Path.Combine(Personal, "con.txt")));
        }

        [Fact]
        public void DemoSwitchSavesTheDemoSignInAndSignsInAtTheDemoAddress()
        {
            var links = OpenLinks();
            App.Run(() => View<Switch>(links, "swctDemo").IsToggled = true);
            // The saved addresses lead nowhere: only the demo setting reaches the server.
            Type(links, "txtApi", "http://127.0.0.1:9/");
            Type(links, "txtApi2", "http://127.0.0.1:9/");
            Tap(links, "btnKaydet");
            Assert.StartsWith("Kullanıcı Adı : Demo", App.Answer("Tamam").Message);
            // The demo choice is stored as a remembered sign-in in the form id|code|password, here
            // "0|Demo|Demo".
            Assert.Equal("0|Demo|Demo", File.ReadAllText(Path.Combine(Personal, "rememberme.txt")));

            Restart();
            var login = On<LoginPage>();
            Assert.Equal("Demo", App.Run(() => View<Entry>(login, "txtKod").Text));
            TapText(login, "Giriş");
            App.WaitUntil(() => Application.Current.MainPage is MainPage && Idle());
            // Sign-in ends up on the test server even though both saved files point nowhere, so
            // the demo setting overrides them.
            Assert.Equal(Address, General.WebApiAdress);
            Assert.Equal("Demo", General.KUL.Kod);
        }

        [Fact]
        public void EmptyCodeIsRefused()
        {
            TapText(On<LoginPage>(), "Giriş");

            Assert.Equal("Kullanıcı kodu boş bırakılamaz", App.Answer("Tamam").Message);
        }

        [Fact]
        public void WrongPasswordShowsTheServersReason()
        {
            SaveAddress();
            var login = On<LoginPage>();
            Type(login, "txtKod", "admin");
            Type(login, "txtSifre", "yanlis");
            TapText(login, "Giriş");

            Dialog dialog = App.Answer("Tamam");
            Assert.Equal("Hata", dialog.Title);
            Assert.Contains("hatalı", dialog.Message);
            Assert.IsType<LoginPage>(Current);
        }

        [Fact]
        public void SignInLoadsTheBasketAndCurrenciesAndShowsMainPage()
        {
            General.WebApiAdress = Address;
            var stok = new StokDB().List().Result.First();
            // The basket line is saved under "1-Yönetici" before sign-in; that matches the PDA key
            // sign-in builds, so loading the basket finds this one line.
            Assert.True(new SepetDB().Save(new Sepet { Pda = "1-Yönetici", StokId = stok, Miktar = 1, Fiyat = 10, Tutar = 10 }).Result.sonuc);

            SignIn();

            Assert.Equal("1-Yönetici", General.PDA);
            Assert.Equal(stok.Kod, Assert.Single(General.SepetList).StokId.Kod);
            // The server's store holds three currencies, and sign-in loads all of them.
            Assert.Equal(3, General.DovizList.Count);
            Assert.IsType<MainPageDetail>(Current);
        }

        [Fact]
        public void CurrenciesThatCantBeHadAreToldAndMainPageStillShows()
        {
            // With no currency list on the server, sign-in must warn about it but still open the
            // main page.
            WebApi.WebApiServer.Store(Server).Dovizler = null;
            SaveAddress();
            var login = On<LoginPage>();
            Type(login, "txtKod", "admin");
            Type(login, "txtSifre", "1234");
            TapText(login, "Giriş");

            Assert.Equal("Doviz Listesine Ulaşılamadı", App.Answer("Tamam").Message);
            App.WaitUntil(() => Application.Current.MainPage is MainPage && Idle());
            // No dialog beyond that warning remains open once the main page shows.
            Assert.Empty(App.Dialogs);
        }

        [Fact]
        public void RemoteConnectionAndRememberMe()
        {
            SaveAddress();
            // con.txt is pointed nowhere after saving; sign-in with the remote choice still
            // succeeds, so that choice reads its address from conn.txt.
            File.WriteAllText(Path.Combine(Personal, "con.txt"), "http://127.0.0.1:9/");
            var login = On<LoginPage>();
            Pick(login, "pckTur", "Uzak Bağlantı");
            Type(login, "txtKod", "admin");
            Type(login, "txtSifre", "1234");
            App.Run(() => View<Switch>(login, "swctBeniHatirla").IsToggled = true);
            TapText(login, "Giriş");
            App.WaitUntil(() => Application.Current.MainPage is MainPage && Idle());
            // The password is not stored as plain text in the remember-me file, yet after the
            // restart the password field shows it again.
            Assert.DoesNotContain("1234", File.ReadAllText(Path.Combine(Personal, "rememberme.txt")));

            Restart();
            login = On<LoginPage>();
            Assert.Equal("Uzak Bağlantı", App.Run(() => View<Picker>(login, "pckTur").SelectedItem));
            Assert.Equal("admin", App.Run(() => View<Entry>(login, "txtKod").Text));
            Assert.Equal("1234", App.Run(() => View<Entry>(login, "txtSifre").Text));
        }
    }
}
