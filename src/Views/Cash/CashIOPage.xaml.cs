/*
 * Runs a Xamarin.Forms page for entering or editing one cash record. The constructor splits the
 * numeric Idd into a two-digit type prefix and the remaining id, then FormInit shows a loading
 * popup, fills the cash picker from KasaDB.KasaList and, for a nonzero id, loads the stored
 * record. The customer field holds text in the form "id||name", written by LoadData and
 * CariSecGetir and parsed again on save. btnKaydet_Clicked validates the form, builds a Kasa
 * model, saves it with KasaDB.Save and writes the returned value into txtId.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using static ObsaLor.Services.General;
using ObsaLor.Views.Customer;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Cash
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CashIOPage : ContentPage
	{
        /// <summary>
        /// Source of the picker items, added in the same order; on save, the selected name is
        /// mapped back to a_id through this list.
        /// </summary>
        List<Kasalar> kasalar = new List<Kasalar>();

        public CashIOPage()
		{
			InitializeComponent();
        }
        public CashIOPage(int Idd)
        {
            InitializeComponent();

            // Idd needs at least three digits: 290 gives YerTur 29 and YerId 0, and 3015 gives
            // YerTur 30 and YerId 15.
            int YerTur = Convert.ToInt32(Idd.ToString().Substring(0, 2));
            int YerId = Convert.ToInt32(Idd.ToString().Substring(2, Idd.ToString().Length - 2));

            // Only a new record (YerId 0) gets its header, type and id set here; for an existing
            // record LoadData fills txtTur and txtId.
            if (YerId == 0)
            {
                switch (YerTur)
                {
                    case 29:
                        txtIslem.Text = "Kasa Tahsilat İşlemi";
                        txtTur.Text = "29";
                        txtId.Text = "0";
                        break;
                    case 30:
                        txtIslem.Text = "Kasa Tediye İşlemi";
                        txtTur.Text = "30";
                        txtId.Text = "0";
                        break;
                    default:
                        break;
                }
            }
            // FormInit is async void, so the constructor returns before the picker is filled.
            FormInit(Idd, YerTur, YerId);
            // Pressing Enter moves from amount to description, and Enter on the description
            // triggers a save.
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

        async void FormInit(int Idd, int YerTur, int YerId)
        {
            LoadingPopupPage loaderPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loaderPage);

            KasaDB KasaDB = new KasaDB();
            kasalar = await KasaDB.KasaList(KUL.Subeler);

            for (int i = 0; i < kasalar.Count; i++)
            {
                pckKasa.Items.Add(kasalar[i].a_adi);
            }

            // The record is loaded only after the picker items exist, so LoadData's selection by
            // name can match an item.
            if (YerId != 0)
            {
                LoadData(Idd);
            }

            await Navigation.PopPopupAsync();
        }

        async void LoadData(int Idd)
        {
            KasaDB KasaDB = new KasaDB();
            Kasa ksa = await KasaDB.Bring(Idd);
            pckKasa.SelectedItem = ksa.KasaAdi;
            // Uses the same "id||name" form that btnKaydet_Clicked splits to recover the customer
            // id.
            txtCariHesap.Text = ksa.CariId.ToString() + "||" + ksa.CariAdi;
            txtId.Text = ksa.Id.ToString();
            txtTur.Text = ksa.Tur.ToString();
            txtTarih.Date = ksa.Tarih;
            txtTutar.Text = ksa.Tutar.ToString();
            txtAck.Text = ksa.Aciklama;
        }


        public async void btnKaydet_Clicked(object sender, EventArgs e)
        {

            int cari = 0;
            int kasa = 0;

            if (string.IsNullOrEmpty(txtCariHesap.Text))
            {
                await DisplayAlert("Hata", "Cari Hesap Boş Olamaz", "Tamam");
                return;
            }
            else
            {
                // For "12||Name", bol[0] is "12", so cari becomes 12.
                string[] bol = txtCariHesap.Text.Split(new string[] { "||" }, StringSplitOptions.None);
                cari = Convert.ToInt32(bol[0]);

                if (pckKasa.SelectedIndex != -1)
                {
                    // Matches by display name, so if two cash entries share a name, the first
                    // match supplies the id.
                    List<Kasalar> grup = new List<Kasalar>(kasalar.Where(grp => grp.a_adi == pckKasa.SelectedItem.ToString()));
                    kasa = grup[0].a_id;
                }
                else
                {
                    await DisplayAlert("Hata", "Kasa Seçiniz", "Tamam");
                    return;
                }
                double tutar;
                // Any text that double.TryParse cannot read as a number stops the save before the
                // loading popup opens.
                if (!double.TryParse(txtTutar.Text, out tutar))
                {
                    await DisplayAlert("Hata", "Tutar Bilgisi Giriniz", "Tamam");
                    return;
                }

                LoadingPopupPage loaderPage = new LoadingPopupPage();
                await Navigation.PushPopupAsync(loaderPage);

                Kasa kasaModel = new Kasa
                {
                    Id = Convert.ToInt32(txtId.Text),
                    Tur = Convert.ToInt32(txtTur.Text),
                    KasaId = kasa,
                    CariId = cari,
                    Tarih = txtTarih.Date,
                    VadeTarihi = txtTarih.Date,
                    Aciklama = txtAck.Text,
                    Tutar = tutar
                };

                KasaDB KasaDB = new KasaDB();
                ApiRetval result = await KasaDB.Save(kasaModel);

                await Navigation.PopPopupAsync();

                if (result.sonuc)
                {
                    // Both branches store the returned value, so a later save from this form sends
                    // that id instead of 0.
                    if (Convert.ToInt32(txtId.Text) == 0)
                    {
                        txtId.Text = result.deger.ToString();
                    }
                    else
                    {
                        txtId.Text = result.deger.ToString();
                    }
                }
                else
                {
                    await DisplayAlert("Hata", result.mesaj, "Tamam");
                    return;
                }
            }
        }

        public async void btnCari_Clicked(object sender, EventArgs e)
        {
            var _popup = new CustomerHelpPage();

            // The handler runs when the popup closes and reads the customer chosen there.
            _popup.Disappearing += CariSecGetir;

            await Navigation.PushPopupAsync(_popup);
        }
        public void CariSecGetir(object sender, EventArgs e)
        {
            CustomerHelpPage helper = (CustomerHelpPage)sender;

            // An empty name counts as no selection and clears the field, so a later save stops at
            // the empty-customer check.
            if (!string.IsNullOrEmpty(helper.donCari.Adi))
            {
                txtCariHesap.Text = helper.donCari.Id.ToString() + "||" + helper.donCari.Adi;
                txtTutar.Focus();
            }
            else
            {
                txtCariHesap.Text = "";
            }
        }
    }
}
