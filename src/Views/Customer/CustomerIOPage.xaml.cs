/*
 * Code-behind for a customer edit form. The constructors reset the id and balance labels and call
 * FormInit, which shows a loading popup, fills the country picker and the city picker for the
 * first country, and optionally loads one customer by id. It then closes the popup and chains each
 * entry's Completed event to focus the next field, ending at save. Picking a country refills the
 * city list by matching each city's a_ulke to the country name. Saving checks the code and name,
 * maps the picker choices back to a country id and a city name, builds a Cari from the form and
 * passes it to CariDB.Save.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerIOPage : ContentPage
    {
        /// <summary>
        /// Countries loaded in FormInit; LoadData and the save handler search this list by a_id and
        /// a_adi to convert between the stored id and the picker text.
        /// </summary>
        List<Ulkeler> ulkeler = new List<Ulkeler>();
        /// <summary>
        /// Every city for every country, kept so a country change can refill pckSehir without
        /// loading the cities again.
        /// </summary>
        List<Sehirler> sehirler = new List<Sehirler>();
        public CustomerIOPage()
        {
            InitializeComponent();
            // Id 0 in txtId marks a new record; the save handler reads it to set Cari.Id and to
            // decide whether to copy back the id returned by Save.
            txtId.Text = "0";
            lblBorc.Text = "0";
            lblAlacak.Text = "0";
            lblBakiye.Text = "0";
            lblBTur.Text = "";
            FormInit(0);
        }
        /// <summary>
        /// Opens the form for an existing customer; FormInit loads the record only when Id is not
        /// 0.
        /// </summary>
        public CustomerIOPage(int Id)
        {
            InitializeComponent();
            txtId.Text = "0";
            lblBorc.Text = "0";
            lblAlacak.Text = "0";
            lblBakiye.Text = "0";
            lblBTur.Text = "";
            FormInit(Id);
        }

        async void FormInit(int Id)
        {
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);

            CariDB manager = new CariDB();
            ulkeler = await manager.Ulkeler();
            for (var i = 0; i < ulkeler.Count; i++)
            {
                pckUlke.Items.Add(ulkeler[i].a_adi);
            }
            // The first country in load order is the default, and its cities fill pckSehir sorted
            // by name.
            string ulke = ulkeler[0].a_adi;
            sehirler = await manager.Sehirler();
            var ulkeSehirleri = new List<Sehirler>(sehirler.Where(grp => grp.a_ulke == ulke).OrderBy(grp => grp.a_adi));
            for (var i = 0; i < ulkeSehirleri.Count; i++)
            {
                pckSehir.Items.Add(ulkeSehirleri[i].a_adi);
            }
            if (Id != 0)
            {
                // LoadData is called without await, so closing the popup below does not wait for
                // the record's fields to be filled.
                LoadData(Id);
            }
            // Handlers are attached only after the lists load; completing each entry moves focus
            // through code, name, tax office, tax number, address lines, postal code, phone, fax,
            // mobile, email and web.
            await Navigation.PopPopupAsync(true);

            //Events and Shortcuts
            txtKod.Completed += TxtKod_Completed;
            txtAdi.Completed += TxtAdi_Completed;
            txtVrgDairesi.Completed += TxtVrgDairesi_Completed;
            txtVrgNo.Completed += TxtVrgNo_Completed;
            txtFAdres1.Completed += TxtFAdres1_Completed;
            txtFAdres2.Completed += TxtFAdres2_Completed;
            txtFPostaKod.Completed += TxtFPostaKod_Completed;
            txtFTel.Completed += TxtFTel_Completed;
            txtFax.Completed += TxtFax_Completed;
            txtFGsm.Completed += TxtFGsm_Completed;
            txtFEmail.Completed += TxtFEmail_Completed;
            txtFWeb.Completed += TxtFWeb_Completed;
        }

        private void TxtFWeb_Completed(object sender, EventArgs e)
        {
            // Completing the web field, the last in the chain, saves the form exactly as the save
            // button does.
            btnKaydet_Clicked(sender, e);
        }

        private void TxtFEmail_Completed(object sender, EventArgs e)
        {
            txtFWeb.Focus();
        }

        private void TxtFGsm_Completed(object sender, EventArgs e)
        {
            txtFEmail.Focus();
        }

        private void TxtFax_Completed(object sender, EventArgs e)
        {
            txtFGsm.Focus();
        }

        private void TxtFTel_Completed(object sender, EventArgs e)
        {
            txtFax.Focus();
        }

        private void TxtFPostaKod_Completed(object sender, EventArgs e)
        {
            txtFTel.Focus();
        }

        private void TxtFAdres2_Completed(object sender, EventArgs e)
        {
            // Moves focus from the second address line to the third.
            txtFAdres3.Focus();
        }

        private void TxtFAdres1_Completed(object sender, EventArgs e)
        {
            txtFAdres2.Focus();
        }

        private void TxtVrgNo_Completed(object sender, EventArgs e)
        {
            txtFAdres1.Focus();
        }

        private void TxtVrgDairesi_Completed(object sender, EventArgs e)
        {
            txtVrgNo.Focus();
        }

        private void TxtAdi_Completed(object sender, EventArgs e)
        {
            txtVrgDairesi.Focus();
        }

        private void TxtKod_Completed(object sender, EventArgs e)
        {
            txtAdi.Focus();
        }

        async void LoadData(int Id)
        {
            CariDB cdb = new CariDB();
            Cari cari = await cdb.Bring(Id);
            // A record with an empty name is treated as not found, so an alert is shown and no
            // field on the form is changed.
            if (string.IsNullOrEmpty(cari.Adi))
            {
                await DisplayAlert("Hata", "İstenilen kayıt bulunamadı", "Tamam");
                return;
            }
            // A stored country id that is not in the loaded list leaves the country shown as it is.
            var secilenUlke = new List<Ulkeler>(ulkeler.Where(grp => grp.a_id == cari.FaturaUlke));
            if (secilenUlke.Count > 0) pckUlke.SelectedItem = secilenUlke[0].a_adi;
            txtId.Text = cari.Id.ToString();
            txtAdi.Text = cari.Adi;
            txtKod.Text = cari.Kod;
            txtFAdres1.Text = cari.FaturaAdres1;
            txtFAdres2.Text = cari.FaturaAdres2;
            txtFAdres3.Text = cari.FaturaAdres3;
            txtFax.Text = cari.FaturaFax;
            txtFEmail.Text = cari.FaturaEmail;
            txtFGsm.Text = cari.FaturaGsm;
            txtFPostaKod.Text = cari.FaturaPkod;
            txtFTel.Text = cari.FaturaTel;
            txtFWeb.Text = cari.FaturaWeb;
            txtVrgDairesi.Text = cari.VergiDairesi;
            txtVrgNo.Text = cari.VergiNo;
            // Amounts are shown in the current culture's currency format, which the save handler
            // parses back with NumberStyles.Currency; for example, 1250.5 shown as currency text
            // parses back to 1250.5.
            lblBorc.Text = cari.Borc.ToString("C");
            lblAlacak.Text = cari.Alacak.ToString("C");
            lblBakiye.Text = cari.Bakiye.ToString("C");
            lblBTur.Text = cari.Bakiyetur;
            // The city is matched by its stored name against the items in pckSehir at this point.
            pckSehir.SelectedItem = cari.FaturaSehir;
        }

        public void pckUlke_SelectedIndexChange(object sender, EventArgs e)
        {
            // The city list is cleared first so no city of the previous country remains; unlike in
            // FormInit, the cities here keep their load order and are not sorted by name.
            pckSehir.Items.Clear();
            Picker p = (Picker)sender;
            // An empty country picker has nothing selected, so the handler stops and leaves the
            // city list empty.
            if (p.Items.Count == 0)
                return;
            string ulke = p.SelectedItem.ToString();
            var ulkeSehirleri = new List<Sehirler>(sehirler.Where(grp => grp.a_ulke == ulke));
            for (var i = 0; i < ulkeSehirleri.Count; i++)
            {
                pckSehir.Items.Add(ulkeSehirleri[i].a_adi);
            }
        }

        public async void btnKaydet_Clicked(object sender, EventArgs e)
        {
            // Code and name are required; if either is empty, the save stops before the loading
            // popup opens.
            if (string.IsNullOrEmpty(txtKod.Text))
            {
                await DisplayAlert("Hata", "Cari Kodu Boş Olamaz", "Tamam");
                return;
            }
            if (string.IsNullOrEmpty(txtAdi.Text))
            {
                await DisplayAlert("Hata", "Cari Adı Boş Olamaz", "Tamam");
                return;
            }
            var loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage, true);
            //Edit ortamında ulke Ayarı
            int ulkeId = 0;
            string osehir = "ESKİŞEHİR";
            try
            {
                // Looks up the country whose name matches the picker text; if nothing is selected
                // or no country matches, this throws and the catch falls back to country id 217.
                var secilenUlke = new List<Ulkeler>(ulkeler.Where(grp => grp.a_adi == pckUlke.SelectedItem.ToString()));
                ulkeId = secilenUlke[0].a_id;
            }
            catch (Exception)
            {
                ulkeId = 217;
            }
            // With no city chosen, the city stays at the default name set above.
            if (pckSehir.SelectedIndex != -1)
            {
                osehir = pckSehir.SelectedItem.ToString();
            }

            Cari c = new Cari();
            try
            {
                // Parsing happens inside the try, so a non-numeric id or an unparseable amount
                // closes the popup and shows the exception message instead of saving.
                c.Id = Convert.ToInt32(txtId.Text);
                c.Adi = txtAdi.Text != "" ? txtAdi.Text : "";
                // The labels hold either the initial 0 or currency text written by LoadData; both
                // parse under the current culture, so the initial 0 gives 0.
                c.Alacak = double.Parse(lblAlacak.Text ?? "0", NumberStyles.Currency, CultureInfo.CurrentCulture);
                c.Bakiye = double.Parse(lblBakiye.Text ?? "0", NumberStyles.Currency, CultureInfo.CurrentCulture);
                c.Bakiyetur = lblBTur.Text;
                c.Borc = double.Parse(lblBorc.Text ?? "0", NumberStyles.Currency, CultureInfo.CurrentCulture);
                c.FaturaAdres1 = txtFAdres1.Text != "" ? txtFAdres1.Text : "";
                c.FaturaAdres2 = txtFAdres2.Text != "" ? txtFAdres2.Text : "";
                c.FaturaAdres3 = txtFAdres3.Text != "" ? txtFAdres3.Text : "";
                c.FaturaEmail = txtFEmail.Text != "" ? txtFEmail.Text : "";
                c.FaturaFax = txtFax.Text != "" ? txtFax.Text : "";
                c.FaturaGsm = txtFGsm.Text != "" ? txtFGsm.Text : "";
                c.FaturaPkod = txtFPostaKod.Text != "" ? txtFPostaKod.Text : "";
                c.FaturaSehir = osehir;
                c.FaturaTel = txtFTel.Text != "" ? txtFTel.Text : "";
                c.FaturaUlke = ulkeId;
                c.FaturaWeb = txtFWeb.Text != "" ? txtFWeb.Text : "";
                c.Kod = txtKod.Text != "" ? txtKod.Text : DateTime.Now.ToString().Replace(".", "").Replace(":", "").Replace(" ", "");
                c.VergiDairesi = txtVrgDairesi.Text;
                c.VergiNo = txtVrgNo.Text;
            }
            catch (Exception ex)
            {
                await Navigation.PopPopupAsync(true);
                await DisplayAlert("Bilgi", ex.Message, "Tamam");
                return;
            }


            CariDB man = new CariDB();
            var result = await man.Save(c);
            await Navigation.PopPopupAsync(true);

            // Only a new record (id 0) takes the id returned by Save, so a later save from this
            // page sends that id instead of 0; a failed save shows the message from the result.
            if (result.sonuc)
            {
                if (Convert.ToInt32(txtId.Text) == 0)
                {
                    txtId.Text = result.deger.ToString();
                }
            }
            else
            {
                await DisplayAlert("Hata", result.mesaj, "Tamam");
            }
        }
    }
}
