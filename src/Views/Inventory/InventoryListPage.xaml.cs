/*
 * Searches stock records by a name criterion and lists the matches. The search button reveals the
 * search bar; submitting it runs LoadData, which shows a loading popup while Services.StokDB
 * searches and then refills the shared ListStoklar collection that the list view is bound to.
 * Tapping a row opens InventoryListIOPage as a popup for that stock's Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryListPage : ContentPage
    {
        /// <summary>
        /// One collection is reused for every search and is cleared and refilled rather than
        /// replaced.
        /// </summary>
        readonly IList<Models.Stok> ListStoklar = new ObservableCollection<Models.Stok>();
        public InventoryListPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                // A failure while building the page is shown as the full exception text instead of
                // propagating.
                DisplayAlert("Hata", ex.ToString(), "Tamam");
            }
           
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool answer = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
                if (answer)
                {
                    var activity = (Android.App.Activity)Forms.Context;
                    activity.FinishAffinity();
                }
            });

            // Returning true consumes the back press at once; the dialog runs later, and only
            // "Evet" ends the app's activities through FinishAffinity.
            return true;
        }

        public void btnAra_Clicked(Object sender, EventArgs e)
        {
            scbAra.IsVisible = true;
        }

        public void sbcAra_KeyPress(Object sender, EventArgs e)
        {
            // Null text becomes empty, and apostrophes are removed, so "O'Neil" is searched as
            // "ONeil". LoadData is not awaited, so the bar hides before results arrive.
            LoadData((scbAra.Text ?? "").Replace("'", ""));
            scbAra.IsVisible = false;
        }

        async void LoadData(string kriter)
        {
            var loadingPopup = new Loading.LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPopup);
            Services.StokDB stokDB = new Services.StokDB();
            Models.Stok _stok = new Models.Stok();
            _stok.Adi = kriter;
            var stokListe = await stokDB.Search(_stok);
            await Navigation.PopPopupAsync();
            ListStoklar.Clear();
            foreach (var stokItem in stokListe)
            {
                ListStoklar.Add(stokItem);
            }

            // An empty result reopens the search bar for another try.
            if (ListStoklar.Count == 0)
            {
                scbAra.IsVisible = true;
            }
            lstStoklar.BindingContext = ListStoklar;

        }

        async void lstStoklar_onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            Models.Stok selectedItem = (Models.Stok)e.SelectedItem;
            // Clearing the selection raises this handler again with null, which the guard above
            // ignores.
            lstStoklar.SelectedItem = null;
            InventoryListIOPage page = new InventoryListIOPage(selectedItem.Id);
            await Navigation.PushPopupAsync(page);
        }
    }
}
