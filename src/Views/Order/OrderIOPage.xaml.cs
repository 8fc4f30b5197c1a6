/*
 * Shows one record's header and detail rows, loaded by id when the page is built: type code 11
 * loads from FaturaDB, any other code from SiparisDB. Each load shows a loading popup, fills the
 * date, CariAdi and Tutar fields, binds the detail rows to lstStoklar, and stores an "id|CariId"
 * key that the mail button passes to SepetDB.MailSend.
 */
using ObsaLor.Models;
using static ObsaLor.Models.Fatura;
using static ObsaLor.Models.Siparis;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Order
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderIOPage : ContentPage
    {
        IList<WSDetay> ListSiparis = new System.Collections.ObjectModel.ObservableCollection<WSDetay>();
        IList<WFDetay> ListFatura = new System.Collections.ObjectModel.ObservableCollection<WFDetay>();
        /// <summary>
        /// Set only by a load; it stays empty after the parameterless constructor or when a load
        /// returns no rows, and btnMail then sends it empty.
        /// </summary>
        string SiparisCariId = "";
        public OrderIOPage()
        {
            InitializeComponent();



        }


        public OrderIOPage(int Idd, int Tur)
        {
            InitializeComponent();

            // The loads are not awaited, so the constructor returns first and the fields fill in
            // when the data arrives.
            if (Tur == 11)
            {
                LoadDataFatura(Idd);
            }
            else
            {
                LoadDataSiparis(Idd);
            }



        }

        private void lstStoklar_onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            // Clearing the selection raises this event again with a null item, which the check
            // above ignores.
            lstStoklar.SelectedItem = null;
        }

        public async void btnMail_Clicked(object sender, EventArgs e)
        {
            var pageLoading = new LoadingPopupPage();
            await Navigation.PushPopupAsync(pageLoading);

            SepetDB sp = new SepetDB();
            var result = await sp.MailSend(SiparisCariId);

            await Navigation.PopPopupAsync();


            // sonuc only picks the alert title; deger is shown as the message either way.
            if (result.sonuc)
            {
                await DisplayAlert("Bilgi", result.deger.ToString(), "Tamam");

            }
            else
            {
                await DisplayAlert("Hata", result.deger.ToString(), "Tamam");
            }
        }

        async Task LoadDataSiparis(int Idd)
        {
            var pageLoading = new LoadingPopupPage();
            await Navigation.PushPopupAsync(pageLoading);


            var db = new SiparisDB();
            IEnumerable<WSMaster> siparisler = await db.Bring(Idd);

            ListSiparis.Clear();

            foreach (var master in siparisler)
            {
                // With several masters, each pass overwrites the key and header fields, so the
                // last one wins, while detail rows from all of them accumulate. Example: Idd 42
                // and CariId 7 give "42|7".
                SiparisCariId = Idd.ToString() + "|" + master.CariId.ToString();
                txtTarih.Text = master.Tarih.ToString("dd/MM/yyyy");
                txtCari.Text = master.CariAdi;
                // "N2" gives two decimals with group separators, e.g. 1234.5 shows as "1,234.50"
                // in an en-US culture.
                lblTutar.Text = master.Tutar.ToString("N2");
                foreach (WSDetay detay in master.detays)
                    ListSiparis.Add(detay);
            }

            lstStoklar.BindingContext = ListSiparis;

            await Navigation.PopPopupAsync();
        }
        async Task LoadDataFatura(int Idd)
        {
            var pageLoading = new LoadingPopupPage();
            await Navigation.PushPopupAsync(pageLoading);


            var db = new FaturaDB();
            IEnumerable<WFMaster> faturalar = await db.Bring(Idd);

            ListFatura.Clear();

            foreach (var master in faturalar)
            {
                SiparisCariId = Idd.ToString() + "|" + master.CariId.ToString();
                txtTarih.Text = master.Tarih.ToString("dd/MM/yyyy");
                txtCari.Text = master.CariAdi;
                lblTutar.Text = master.Tutar.ToString("N2");
                foreach (WFDetay detay in master.detays)
                    ListFatura.Add(detay);
            }


            lstStoklar.BindingContext = ListFatura;

            await Navigation.PopPopupAsync();
        }
    }
}
