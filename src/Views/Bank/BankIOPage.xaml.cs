/*
 * Drives a Xamarin.Forms page for entering or editing one bank transaction: a received or sent
 * transfer, or a credit card sale or purchase. The integer passed to the constructor carries the
 * transaction type in its first two digits and the record id in the rest. FormInit shows a loading
 * popup, fills the bank picker and caches the installment list, then loads the stored record when
 * the id is not zero. Saving validates the form, builds a Banka model, sends it through
 * BankaDB.Save and writes the returned id back into txtId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObsaLor.Services;
using ObsaLor.Models;
using ObsaLor.Views.Customer;
using ObsaLor.Views.Main;
using Rg.Plugins.Popup.Extensions;
using ObsaLor.Views.Loading;

namespace ObsaLor.Views.Bank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankIOPage : ContentPage
    {
        /// <summary>
        /// Cached by FormInit; the bank picker shows only the names, so later code finds a bank's
        /// a_id by matching its name here.
        /// </summary>
        List<Bankalar> bankalar = new List<Bankalar>();
        /// <summary>
        /// Installment rows for all banks, loaded once and filtered by bank id when installment
        /// payment is chosen.
        /// </summary>
        List<BankaTaksit> taksitler = new List<BankaTaksit>();
        
        //Yeni İşlem
        public BankIOPage()
        {
            InitializeComponent();
        }

        // Tür ve AnaId ile Geliyor
        public BankIOPage(int Idd)
        {
            InitializeComponent();
            // Idd must have at least two digits, or Substring throws. For example, 27015 gives Tur
            // 27 and YerId 15, and 270 gives Tur 27 and YerId 0.
            int Tur = Convert.ToInt32(Idd.ToString().Substring(0, 2));
            int YerId = Convert.ToInt32(Idd.ToString().Substring(2, Idd.ToString().Length-2));

            // The credit card sale panel starts hidden and is shown only for type 65, either here
            // or in LoadData.
            KKSatis.IsVisible = false;

            // Only a new record (YerId 0) gets its heading and type here; an existing one gets
            // them from LoadData. An unknown type leaves these fields unset.
            if (YerId == 0)
            {
                switch(Tur)
                {
                    case 27:
                        txtIslem.Text = "Alınan Havale";
                        txtTur.Text = "27";
                        txtId.Text = "0";
                        break;
                    case 28:
                        txtIslem.Text = "Gönderilen Havale";
                        txtTur.Text = "28";
                        txtId.Text = "0";
                        break;
                    case 65:
                        txtIslem.Text = "Kredi Kartı Satış";
                        txtTur.Text = "65";
                        txtId.Text = "0";
                        KKSatis.IsVisible = true;
                        break;
                    case 74:
                        txtIslem.Text = "Kredi Kartı Alış";
                        txtTur.Text = "74";
                        txtId.Text = "0";
                        break;
                    default:
                        break;
                }
            }
            FormInit(Idd,Tur,YerId);
            //Geçici Olarak Enter Tuşu eklendi
            txtTutar.Completed += TxtTutar_Completed;
            txtAck.Completed += TxtAck_Completed;
        }

        private void TxtAck_Completed(object sender, EventArgs e)
        {
            btnKaydet_Clicked(sender, e);
        }

        private void TxtTutar_Completed(object sender, EventArgs e)
        {
            txtAck.Focus();
        }

        private async void FormInit(int Idd, int YerTur, int YerId)
        {
            // The popup stays up until both lists have loaded.
            LoadingPopupPage loadingPopupPage = new LoadingPopupPage(); await Navigation.PushPopupAsync(loadingPopupPage);

            BankaDB manager = new BankaDB();
            bankalar = await manager.BankaList();
            // Picker items keep the order of bankalar.
            for (int i = 0; i < bankalar.Count; i++)
            {
                pckBanka.Items.Add(bankalar[i].a_adi);
            }
            taksitler = await manager.BankaTaksitList();
            if (YerId != 0)
            {
                //Gelen Data ile Yüklemeler
                LoadData(Idd);
            }
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Runs only for an existing record, after the bank picker has been filled, because it
        /// selects the bank by name.
        /// </summary>
        private async void LoadData(int Idd)
        {
            BankaDB manager = new BankaDB();
            Banka bankaModel = await manager.Bring(Idd);

            // An empty bank name is treated as "record not found": the user is alerted and sent
            // back to BankPage.
            if (String.IsNullOrEmpty(bankaModel.BankaAdi))
            {
                await DisplayAlert("Hata", General.BringMesaj, "Tamam");
                ((MainPage)Application.Current.MainPage).NavigateTo(typeof(BankPage), "Banka İşlemleri");
            }
            else
            {
                //Gelen Değerler Form'a Aktarılıyor...
                txtIslem.Text = bankaModel.IslemTuru;
                pckBanka.SelectedItem = bankaModel.BankaAdi;
                // Uses the "id||name" format that btnKaydet_Clicked splits on "||"; for example,
                // "12||X" gives cari 12.
                txtCariHesap.Text = bankaModel.CariId.ToString() + "||" + bankaModel.CariAdi;
                txtId.Text = bankaModel.Id.ToString();
                txtTur.Text = bankaModel.Tur.ToString();
                txtTarih.Date = bankaModel.Tarih;
                txtTutar.Text = bankaModel.Tutar.ToString();
                txtAck.Text = bankaModel.Aciklama;

                // Eğer Kredi KArtı ise Göster
                if(Convert.ToInt32(Idd.ToString().Substring(0, 2)) == 65)
                {
                    KKSatis.IsVisible = true;
                    // KKSTur is stored as the position in the installment type picker.
                    pckTaksitTur.SelectedIndex= bankaModel.KKSTur;
                    // The count is matched as text against the items in pckTaksit.
                    pckTaksit.SelectedItem = bankaModel.KKSTaksit.ToString();
                }

            }
        }

        //Cari Hesap Choose
        async public void btnCari_Clicked(System.Object sender, System.EventArgs e)
        {
            CustomerHelpPage temp = new CustomerHelpPage();
            // The chosen account is read when the popup disappears.
            temp.Disappearing += CariSecGetir;
            await Navigation.PushPopupAsync(temp);
        }

        public void CariSecGetir(System.Object sender, System.EventArgs e)
        {
            CustomerHelpPage CariDonGonder = (CustomerHelpPage)sender;
            // An empty name means nothing was picked, so the field is cleared.
            if(!String.IsNullOrEmpty(CariDonGonder.donCari.Adi))
            {
                txtCariHesap.Text = CariDonGonder.donCari.Id.ToString() + "||" + CariDonGonder.donCari.Adi;
                txtTutar.Focus();
            }
            else { txtCariHesap.Text = ""; }
        }

        /// <summary>
        /// Checks run in order (account, bank, amount present, amount numeric). Each failure alerts
        /// and returns before the loading popup opens.
        /// </summary>
        async public void btnKaydet_Clicked(System.Object sender, System.EventArgs e)
        {
            int cari = 0;
            int banka = 0;
            if (String.IsNullOrEmpty(txtCariHesap.Text))
            {
                await DisplayAlert("Hata", "Cari Hesap Boş Olamaz", "Tamam");
                return;
            }
            else
            {
                string[] bol = txtCariHesap.Text.Split(new string[] { "||" }, StringSplitOptions.None);
                // Only the id part is kept; a non-numeric prefix makes Convert.ToInt32 throw.
                cari = Convert.ToInt32(bol[0]);
            }

            if(pckBanka.SelectedIndex!=-1)
            {
                var grup = new List<Bankalar>(bankalar.Where(grp =>
                                                              grp.a_adi == (pckBanka.SelectedItem).ToString()));
                // If two banks share a name, the first match supplies the id.
                banka = grup[0].a_id;
            }
            else
            {
                await DisplayAlert("Hata", "Banka Seçiniz", "Tamam");
                return;
            }

            if (String.IsNullOrEmpty(txtTutar.Text))
            {
                await DisplayAlert("Hata", "Tutar Boş Olamaz", "Tamam");
                return;
            }
            double tutar;
            // TryParse uses the current culture, so the decimal separator follows the device
            // settings.
            if (!double.TryParse(txtTutar.Text, out tutar))
            {
                await DisplayAlert("Hata", "Tutar Bilgisi Giriniz", "Tamam");
                return;
            }
            
            //Taksit İşlemi - Veri Kaydı
            int taksitTur = 0;
            // With no installment type chosen, index 0 is saved.
            if(pckTaksitTur.SelectedIndex!= -1)
            {
                taksitTur = pckTaksitTur.SelectedIndex;
            }

            int taksitSay = 0;
            if (pckTaksit.SelectedIndex!= -1)
            {
                taksitSay = Convert.ToInt32(pckTaksit.SelectedItem.ToString());
            }
            else
            {
                // With no count chosen, a single installment is saved.
                taksitSay = 1;
            }

            //Kaydetme
            LoadingPopupPage loadingPopupPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPopupPage);

            Banka bankaModel = new Banka
            {
                Id = Convert.ToInt32(txtId.Text),
                Tur = Convert.ToInt32(txtTur.Text),
                BankaId = banka,
                CariId = cari,
                Tarih = txtTarih.Date,
                VadeTarihi = txtTarih.Date,
                Aciklama = txtAck.Text,
                KKSTaksit = taksitSay,
                KKSTur = taksitTur,
                Tutar = tutar
            };
            BankaDB manager = new BankaDB();
            ApiRetval res = await manager.Save(bankaModel);

            // The popup is closed before any error alert, so the alert is not hidden behind it.
            await Navigation.PopPopupAsync(true);
            if (res.sonuc)
            {
                // Both branches take res.deger, so after a new record is saved, later saves send
                // the returned id instead of 0.
                txtId.Text = Convert.ToInt32(txtId.Text) == 0 ? res.deger.ToString() : res.deger.ToString();
            }
            else
            {
                await DisplayAlert("Hata", res.mesaj, "Tamam");
            }

        }

        public void pckTaksitTur_SelectedIndexChange(object sender, EventArgs e)
        {
            Picker picker = (Picker)sender;
            string taksitTuru = picker.SelectedItem.ToString();
            // The count row is hidden first and shown again only for the installment type.
            KKTaksit.IsVisible = false;
            // A count chosen in the hidden row is not saved.
            pckTaksit.SelectedIndex = -1;
            if (taksitTuru == "Kredi Kartı Taksit")
            {
                //Eğer Taksitli ise Gizli Tabloyu Aç
                KKTaksit.IsVisible = true;

                //Eğer Banka Seçili İse Taksit Türüne bulunanları Getir.
                if (pckBanka.SelectedIndex != -1)
                {
                    // Clearing prevents counts from a previously selected bank from piling up.
                    pckTaksit.Items.Clear();

                    //Banka Bul
                    var grup = new List<Bankalar>(bankalar.Where(grp =>
                                                                grp.a_adi == (pckBanka.SelectedItem).ToString()));
                    //Taksitleri Bul
                    var grup2 = new List<BankaTaksit>(taksitler.Where(grp =>
                                                                grp.a_bankaid == grup[0].a_id));

                    // When the bank has no installment rows, the type picker is reset to its first
                    // item and the count list stays empty.
                    if(grup2.Count==0) { picker.SelectedIndex = 0; }
                    for (int i = 0; i < grup2.Count; i++)
                    {
                        // Counts are added as text; btnKaydet_Clicked converts the chosen item
                        // back to an int.
                        pckTaksit.Items.Add(grup2[i].a_taksay.ToString());
                        
                    }
                }
                else { picker.SelectedIndex = 0; }
            }
        }
    }
}
