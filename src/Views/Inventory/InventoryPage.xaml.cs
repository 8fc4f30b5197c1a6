/*
 * Lists stock cards from StokDB and lets the user search, add, edit, delete and view statements
 * for them. The search bar runs LoadData, which fills the shared ListStoklar collection that the
 * list view is bound to. The add, edit and delete handlers each check a permission flag on
 * General.KUL first. A successful delete is written to a deletion log and then removed from
 * ListStoklar.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryPage : ContentPage
    {
        /// <summary>
        /// Returning true suppresses the default back navigation. The confirm dialog runs later on
        /// the main thread, and only a "Evet" answer ends the app through FinishAffinity.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () => {
            var confirmExit = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
            if (confirmExit)
            {
                // Forms.Context is cast to an Android Activity, so this path only works on
                // Android.
                var activity = (Android.App.Activity)Forms.Context;
            activity.FinishAffinity();
            }
        });
        return true;
        }
        /// <summary>
        /// An ObservableCollection lets the bound list view pick up the Clear, Add and Remove calls
        /// without being rebound.
        /// </summary>
        readonly IList<Stok> ListStoklar = new ObservableCollection<Stok>();

        public InventoryPage()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Shows a loading popup while StokDB.Search runs with kriter as the name criterion, then
        /// replaces the list contents with the results.
        /// </summary>
        private async void LoadData(string kriter)
        {
            LoadingPopupPage loadingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPage);
            StokDB stokDB = new StokDB();
            Stok search = new Stok();
            search.Adi = kriter;
            IEnumerable<Stok> result = await stokDB.Search(search);
            await Navigation.PopPopupAsync();

            ListStoklar.Clear();
            foreach (Stok stok in result)
                ListStoklar.Add(stok);
            // A non-empty criterion with no matches brings the search bar back so the user can try
            // again; an empty criterion leaves it hidden.
            if (kriter != "" && ListStoklar.Count == 0)
                scbAra.IsVisible = true;
            lstStoklar.BindingContext = ListStoklar;
        }


        public void btnEkle_Clicked(object sender, EventArgs e)
        {
            // Each permission field is compared with the exact string "Evet"; any other value,
            // including null, shows the no-permission message.
            if (General.KUL.StkEkler == "Evet")
                Navigation.PushAsync(new InventoryIOPage(0));
            else
                DisplayAlert("Bilgi", "Stok kart ekleme yetkiniz yoktur", "Tamam");
        }


        private void lstStoklar_onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null raises this event again with a null item, and this
            // check ends that second call.
            if (e.SelectedItem == null)
                return;
            lstStoklar.SelectedItem = null;
        }

        public void btnDuzelt_Clicked(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            // The swiped or long-pressed card arrives as the menu item's CommandParameter.
            Stok stok = (Stok)menuItem.CommandParameter;
            if (General.KUL.StkDuzelt=="Evet")
                Navigation.PushAsync(new InventoryIOPage(stok.Id));
            else
                DisplayAlert("Bilgi", "Stok kart düzeltme yetkiniz yoktur", "Tamam");
        }


        public async void btnSil_Clicked(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            Stok stok = (Stok)menuItem.CommandParameter;
            if (General.KUL.StkSiler != "Evet")
                await DisplayAlert("Bilgi", "Stok kart silme yetkiniz yoktur", "Tamam");
            else {
                bool confirmDelete = await DisplayAlert("Dikkat", "Seçilen Kaydı Silmek İstiyormusunuz?", "Evet", "Hayır");
                if (confirmDelete)
                {
                    LoadingPopupPage loadingPage = new LoadingPopupPage();
                    await Navigation.PushPopupAsync(loadingPage);
                    StokDB stokDB = new StokDB();
                    ApiRetval result = await stokDB.Delete(stok.Id);
                    await Navigation.PopPopupAsync();  //database taki kaydi sildik.
                    // When the delete fails, the server's message is shown and the card stays in
                    // the list.
                    if (!result.sonuc)
                    {
                        await DisplayAlert("Hata", result.mesaj, "Tamam");
                    }
                    else
                    {
                        //logla
                        string notlar;
                        // Builds a multi-line note with the deleted card's unit, type, barcode,
                        // groups and prices for the deletion log.
                        notlar = "Birimi     : " + stok.Birim + Environment.NewLine;
                        notlar = notlar + "Türü       : " + stok.Tur + Environment.NewLine;
                        notlar = notlar + "Barkodu    : " + stok.Barkod + Environment.NewLine;
                        notlar = notlar + "Grup 1     : " + stok.Grup1 + Environment.NewLine;
                        notlar = notlar + "Grup 2     : " + stok.Grup2 + Environment.NewLine;
                        notlar = notlar + "Grup 3     : " + stok.Grup3 + Environment.NewLine;
                        notlar = notlar + "Alış Fiyat : " + stok.FytAlis + Environment.NewLine;
                        notlar = notlar + "Sat. Fiyat : " + stok.FytSatis + Environment.NewLine;
                        SilLog silLog = new SilLog();
                        silLog.Sistem = "Stok Kartı";
                        silLog.Islem = "Silindi";
                        silLog.Tur = 1;
                        silLog.Id = stok.Id;
                        silLog.Kod = stok.Kod;
                        silLog.Belge = stok.Kod;
                        silLog.Ad = stok.Adi;
                        silLog.Notlar = notlar;
                        General.SilLogKaydet(silLog);

                        // The card is removed locally only after the server delete succeeded and
                        // the log entry was written.
                        ListStoklar.Remove(stok);
                    }
                }
            }
        }


        public async void btnEkstre_Clicked(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            Stok stok = (Stok)menuItem.CommandParameter;
            bool confirmEkstre= await DisplayAlert("Dikkat", "Ektsre Almak İstiyormusunuz?", "Evet", "Hayır");
            if (confirmEkstre)          
                await Navigation.PushModalAsync(new InventoryEkstrePage(stok.Id));                       
        }
        public void btnAra_Clicked(object sender, EventArgs e)
        {
            scbAra.IsVisible = true;
        }
        public void sbcAra_KeyPress(object sender, EventArgs e)
        {
            // A null search text becomes an empty string, and single quotes are stripped before
            // the search runs.
            LoadData((scbAra.Text ?? "").Replace("'", ""));
            scbAra.IsVisible = false;
        }
    }
}
