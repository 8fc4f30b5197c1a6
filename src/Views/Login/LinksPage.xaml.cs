/*
 * Keeps two web API addresses and a demo-mode flag as text files in the app's personal folder. The
 * constructor fills two entries from con.txt and conn.txt and sets the switch from whether
 * demo.txt exists. Saving first creates or removes demo.txt and rememberme.txt to match the
 * switch. It then requires both entries to be non-empty, writes each to its file and closes the
 * modal page. Pressing Return in the first entry moves focus to the second, and pressing Return in
 * the second runs the save.
 */
using ObsaLor.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinksPage : ContentPage
    {
        public LinksPage()
        {
            InitializeComponent();
            // The switch is only turned on once demo.txt opens successfully.
            swctDemo.IsToggled = false;
            // A missing or unreadable con.txt or conn.txt jumps straight to the alert. The switch
            // still shows whether demo.txt exists.
            try
            {
                string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string fileName = Path.Combine(dir, "con.txt");

                // StreamReader throws if the file is missing, so a missing con.txt also leaves
                // conn.txt unread.
                using (StreamReader streamReader = new StreamReader(fileName))
                {
                    txtApi.Text = streamReader.ReadToEnd();
                }
                fileName = Path.Combine(dir, "conn.txt");

                using (StreamReader streamReader = new StreamReader(fileName))
                {
                    txtApi2.Text = streamReader.ReadToEnd();
                }

                fileName = Path.Combine(dir, "demo.txt");
                try
                {
                    // The file is only opened to test that it exists. Nothing is read, and a
                    // failure leaves the switch off.
                    using (StreamReader streamReader = new StreamReader(fileName))
                    {
                        swctDemo.IsToggled = true;
                    }
                }
                catch (Exception)
                {}
            }
            catch (Exception)
            {
                DisplayAlert("Hata", "Dosya Dizinine Ulaşılamadı", "Tamam");
                // The check is repeated here because an earlier failure skips the demo.txt test
                // above.
                swctDemo.IsToggled = File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "demo.txt"));
            }
            txtApi.Completed += TxtApi_Completed;
            txtApi2.Completed += TxtApi2_Completed;
        }

        private void TxtApi_Completed(object sender, EventArgs e)
        {
            txtApi2.Focus();
        }

        private void TxtApi2_Completed(object sender, EventArgs e)
        {
            // The save handler never reads sender or e, so passing the entry's arguments through
            // is harmless.
            btnKaydet_Clicked(sender, e);
        }

        private void btnKaydet_Clicked(object sender, EventArgs e)
        {   
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            try
            {                
                if (swctDemo.IsToggled)
                {
                    string fileName = Path.Combine(dir, "demo.txt");
                    // Each file is deleted before being opened in append mode, so it ends up
                    // holding only the new text.
                    try { File.Delete(fileName); } catch (Exception) { }
                    using (StreamWriter streamWriter = new StreamWriter(fileName, true))
                    {
                        streamWriter.Write("Demo");
                    }

                    fileName = Path.Combine(dir, "rememberme.txt");
                    try { File.Delete(fileName); } catch (Exception) { }

                    // rememberme.txt gets three pipe-separated fields, "0|Demo|Demo".
                    string text = "0|" + "Demo" +"|" + "Demo";
                    using (StreamWriter streamWriter = new StreamWriter(fileName, true))
                    {
                        streamWriter.Write(text);
                    }

                    DisplayAlert("Bilgi", "Kullanıcı Adı : Demo " + Environment.NewLine + "Kullanıcı Şifresi : Demo", "Tamam");
                }
                else
                {
                    // With the switch off, both demo files are removed. Each delete error is
                    // swallowed on its own.
                    try
                    {
                        string fileName = Path.Combine(dir, "demo.txt");
                        try { File.Delete(fileName); } catch (Exception) { }
                        fileName = Path.Combine(dir, "rememberme.txt");
                        try { File.Delete(fileName); } catch (Exception) { }
                        // Demo dosyalarını kaldırılıyor
                    }
                    catch (Exception)
                    {
                    
                    }
                }
            }
            catch (Exception)
            {
                // A failure while writing the demo files stops the save before either address is
                // stored.
                DisplayAlert("Hata", "Ayarlar Kaydedilemedi", "Tamam");
                return;
            }            

                // IsNullOrEmpty already rejects "", but whitespace-only text such as " " still
                // passes and is saved.
                if (txtApi.Text != "" && !string.IsNullOrEmpty(txtApi.Text))
                {
                    string fileName = Path.Combine(dir, "con.txt");
                    try { File.Delete(fileName); } catch (Exception) { }
                    using (StreamWriter streamWriter = new StreamWriter(fileName, true))
                    {
                        streamWriter.Write(txtApi.Text);
                    }
                     // Only the first address goes into General.WebApiAdress. The second is only
                     // written to conn.txt.
                     General.WebApiAdress = txtApi.Text;
                }
                else
                {
                    // Returning here keeps the page open, but any demo-file changes have already
                    // been applied.
                    DisplayAlert("Hata", "Local Api bilgilerini doldurunuz", "Tamam");
                    return;
                }

                // If this check fails, con.txt and General.WebApiAdress have already been updated.
                if (txtApi2.Text != "" && !string.IsNullOrEmpty(txtApi2.Text))
                {
                    string fileName = Path.Combine(dir, "conn.txt");
                    try { File.Delete(fileName); } catch (Exception) { }
                    using (StreamWriter streamWriter = new StreamWriter(fileName, true))
                    {
                        streamWriter.Write(txtApi2.Text);
                    }
                }
                else
                {
                    DisplayAlert("Hata", "Uzak Api bilgilerini doldurunuz", "Tamam");
                    return;
                }


            // The page only closes after both addresses have been written.
            Navigation.PopModalAsync();
        }


        private void btnVazgec_Clicked(object sender, EventArgs e)
        {
            // Closes the page without writing or deleting any file.
            Navigation.PopModalAsync();
        }
    }
}
