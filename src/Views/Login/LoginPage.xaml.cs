/*
 * Handles sign-in: the constructor restores a remembered connection type, user code and password,
 * and switches to the demo endpoint when demo.txt exists. The login handler checks the input, sets
 * General.WebApiAdress from demo.txt, con.txt or conn.txt, and calls KullaniciDB.Login behind a
 * loading popup. On success it loads baskets and currencies into General, saves or clears the
 * remember-me data and replaces the application's main page. Remember-me state is kept in two
 * places, rememberme.txt in the personal folder and the "rememberme" secure-storage key, and each
 * path that clears it removes both.
 */
using System;
using ObsaLor.Services;
using ObsaLor.Models;
using Xamarin.Forms;
using System.IO;
using Rg.Plugins.Popup.Services;
using ObsaLor.Views.Loading;
using System.Collections.Generic;
using ObsaLor.Views.Main;
using Xamarin.Essentials;

namespace ObsaLor.Views.Login
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Any failure reading or parsing rememberme.txt returns early with the defaults in place:
        /// a missing file, fewer than three fields or a non-numeric index. So the demo.txt check
        /// below runs only when the remembered data loaded.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();

            txtKod.Completed += TxtKod_Completed;
            txtSifre.Completed += TxtSifre_Completed;

            // This is the default; a remembered index read below replaces it.
            pckTur.SelectedIndex = 0;

            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string deger = "";

            try
            {
                string destinationFile = System.IO.Path.Combine(path, "rememberme.txt");

                using (StreamReader sr = new StreamReader(destinationFile))
                {
                    deger = sr.ReadToEnd();
                }
                // The file holds index|code|password. For example "1|ABC|" gives picker index 1,
                // code ABC and an empty third field, so the password then comes from secure
                // storage.
                string[] arrlocal = deger.Split('|');

                pckTur.SelectedIndex = Convert.ToInt32(arrlocal[0]);
                txtKod.Text = arrlocal[1];
                // The password is kept in the device's secure storage; only the demo sign-in that
                // LinksPage writes has it in the file.
                txtSifre.Text = arrlocal[2] != "" ? arrlocal[2] : SecureStorage.GetAsync("rememberme").Result;
                swctBeniHatirla.IsToggled = true;
            }
            catch (Exception)
            {
                return;
            }

            try
            {

                // The contents are read but not used; only the file's presence selects the demo
                // endpoint.
                string destinationFile = System.IO.Path.Combine(path, "demo.txt");

                using (StreamReader sr = new StreamReader(destinationFile))
                {
                    deger = sr.ReadToEnd();
                }

                General.WebApiAdress = General.DemoWebApiAdress;

            }
            catch (Exception)
            {


            }


        }

        /// <summary>
        /// Pressing Enter in the password box submits the form.
        /// </summary>
        void TxtSifre_Completed(object sender, EventArgs e)
        {
            btnGiris_onClicked(sender, e);
        }

        /// <summary>
        /// Pressing Enter in the code box moves focus on to the password.
        /// </summary>
        void TxtKod_Completed(object sender, EventArgs e)
        {
            txtSifre.Focus();
        }

        public void btnBaglanti_onClicked(object sender, EventArgs e)
        {
            Navigation.PushModalAsync(new LinksPage());
        }

        public async void btnGiris_onClicked(object sender, EventArgs e)
        {
            // Validation stops the login before any file or network access.
            if (txtKod.Text == "" || string.IsNullOrEmpty(txtKod.Text))
            {
                await DisplayAlert("Hata", "Kullanıcı kodu boş bırakılamaz", "Tamam");
                return;
            }
            if (txtSifre.Text == "" || string.IsNullOrEmpty(txtSifre.Text))
            {
                await DisplayAlert("Hata", "Kullanıcı şifresi boş bırakılamaz", "Tamam");
                return;
            }

            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string deger = "";
            // bagtur is the picker index written back to rememberme.txt. It stays "0" in demo mode
            // and for a local connection, and becomes "1" for a remote one.
            string bagtur = "0";

            // When demo.txt exists it overrides the picker, and the picker chooses an address file
            // only when reading demo.txt throws.
            try
            {

                string destinationFile = System.IO.Path.Combine(path, "demo.txt");

                using (StreamReader sr = new StreamReader(destinationFile))
                {
                    deger = sr.ReadToEnd();
                }

                General.WebApiAdress = General.DemoWebApiAdress;

            }
            catch (Exception)
            {

                // con.txt holds the local address and conn.txt the remote one. If the chosen file
                // can't be read, LinksPage opens so the user can set it, and the login stops. A
                // picker item with no case here leaves the address unchanged.
                switch (pckTur.SelectedItem.ToString())
                {

                    case "Local Bağlantı":

                        try
                        {

                            string destinationFile = System.IO.Path.Combine(path, "con.txt");

                            using (StreamReader sr = new StreamReader(destinationFile))
                            {
                                deger = sr.ReadToEnd();
                            }

                            General.WebApiAdress = deger;
                            bagtur = "0";
                        }
                        catch (Exception)
                        {

                            await Navigation.PushModalAsync(new LinksPage());
                            return;
                        }


                        break;

                    case "Uzak Bağlantı":

                        try
                        {

                            string destinationFile = System.IO.Path.Combine(path, "conn.txt");

                            using (StreamReader sr = new StreamReader(destinationFile))
                            {
                                deger = sr.ReadToEnd();
                            }
                            General.WebApiAdress = deger;
                            bagtur = "1";
                        }
                        catch (Exception)
                        {
                            await Navigation.PushModalAsync(new LinksPage());
                            return;
                        }


                        break;


                }

            }

            try
            {
                // A failure to show the popup is reported, but the login still goes ahead.
                await PopupNavigation.Instance.PushAsync(new LoadingPopupPage());

            }
            catch (Exception ex)
            {

                await DisplayAlert("Hata", ex.ToString(), "Tamam");
            }

            // Single quotes are stripped from the code and password before sending, and these
            // stripped values are the ones remembered later.
            var user = new Kullanici
            {
                Id = 0,
                Ad = "",
                GrupId = 0,
                Kod = txtKod.Text.Replace("'", ""),
                Sifre = txtSifre.Text.Replace("'", "")
            };

            var manager = new KullaniciDB();
            var result = await manager.Login(user);


            // The error message includes the address used, so a wrong connection shows up to the
            // user.
            if (!result.sonuc)
            {

                await PopupNavigation.Instance.PopAsync();

                await DisplayAlert("Hata", General.WebApiAdress + Environment.NewLine + result.mesaj, "Tamam");
                
            }
            else
            {

                try
                {

                    // PDA is built as Id-Ad from General.KUL as it stands after Login. For
                    // example, Id 5 and Ad "Depo" give "5-Depo".
                    General.SepetList = new List<Models.Sepet>();
                    SepetDB SepetManager = new SepetDB();
                    General.PDA = General.KUL.Id + "-" + General.KUL.Ad;
                    var sepetler = await SepetManager.Bring(General.PDA);
                    General.SepetList.Clear();
                    foreach (Sepet item in sepetler)
                    {
                        General.SepetList.Add(item);
                    }
                }
                catch (Exception)
                {
                    // The loading popup may be closed already by an earlier failure.
                    if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync();

                    await DisplayAlert("Hata", "Sepet Bilgisine Ulaşılamadı", "Tamam");
                }

                // A failed currency load is reported, but like the basket load it does not stop
                // the switch to MainPage.
                try
                {

                    General.DovizList = new List<Models.Doviz>();
                    DovizDB DovizManager = new DovizDB();
                    var dovizler = await DovizManager.List();
                    General.DovizList.Clear();
                    foreach (Doviz item in dovizler)
                    {
                        General.DovizList.Add(item);
                    }
                }
                catch (Exception)
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync();

                    await DisplayAlert("Hata", "Doviz Listesine Ulaşılamadı", "Tamam");
                }

                try
                {   
                    // The file is rewritten with an empty password field, so the password is kept
                    // only in secure storage. File.Delete does not throw when the file is missing,
                    // so the first save works, and append mode after the delete starts a fresh
                    // file.
                    if(swctBeniHatirla.IsToggled)
                    {
                        string destinationFile = System.IO.Path.Combine(path, "rememberme.txt");
                        System.IO.File.Delete(destinationFile);

                        string textwrt = bagtur + "|" + user.Kod + "|";
                        using (StreamWriter sw = new StreamWriter(destinationFile, true))
                        {
                            sw.Write(textwrt);
                        }
                        await SecureStorage.SetAsync("rememberme", user.Sifre);

                    }
                    else
                    {
                        string destinationFile = System.IO.Path.Combine(path, "rememberme.txt");
                        System.IO.File.Delete(destinationFile);
                        SecureStorage.Remove("rememberme");
                    }

  
                    // MainPage replaces the root page before the loading popup is closed.
                    Application.Current.MainPage = new MainPage();
                    if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync();

                }
                catch (Exception)
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync();

                    await DisplayAlert("Hata", "Sayfa Görüntülenemiyor", "Tamam");
                }
                

            }

        }

        /// <summary>
        /// Turning the switch off forgets the saved login at once, without waiting for the next
        /// sign-in.
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if(e.Value==false)
            {

                string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string destinationFile = System.IO.Path.Combine(path, "rememberme.txt");
                System.IO.File.Delete(destinationFile);
                SecureStorage.Remove("rememberme");
            }
        }
    }
}
