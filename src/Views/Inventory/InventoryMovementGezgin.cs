/*
 * Searches stock records by name and lists the matches, honouring a case-insensitivity setting
 * read once from the application properties at construction. Submitting non-empty text shows a
 * loading popup, calls Services.StokDB.Search with that flag, refills ListStoklar, and binds it to
 * the list view. Tapping a row opens InventoryListIOPage as a popup for that stock's Id.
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
    public partial class InventoryMovementGezgin : ContentPage
    {
        readonly IList<Models.Stok> ListStoklar = new ObservableCollection<Models.Stok>();
        bool CaseInsensitive;
        public InventoryMovementGezgin()
        {
            InitializeComponent();
            // A missing key gives false; a stored bool or a string such as "True" converts. Later
            // changes are not seen until the page is rebuilt.
            CaseInsensitive = Convert.ToBoolean(Application.Current.Properties.ContainsKey("CaseInsensitive") ? Application.Current.Properties["CaseInsensitive"] : false);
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

            // The press is consumed at once; the app's activities end only if the user answers
            // "Evet".
            return true;
        }

        public void btnAra_Clicked(Object sender, EventArgs e)
        {
            sbcAra.IsVisible = true;
            sbcAra.Focus();
        }

        public async void sbcAra_KeyPress(Object sender, EventArgs e)
        {
            // Empty or null text returns before any popup or search, leaving the bar open.
            if (string.IsNullOrEmpty(((SearchBar)sender).Text)) return;
            var loadingPopup = new Loading.LoadingPopupPage();
            await Navigation.PushPopupAsync(loadingPopup);
            Services.StokDB stokDB = new Services.StokDB();
            Models.Stok _stok = new Models.Stok();
            // Apostrophes are removed, so "O'Neil" is searched as "ONeil".
            _stok.Adi = ((SearchBar)sender).Text.Replace("'", "");
            var stokListe = await stokDB.Search(_stok, CaseInsensitive);
            await Navigation.PopPopupAsync();
            ListStoklar.Clear();
            foreach (var stokItem in stokListe)
            {
                ListStoklar.Add(stokItem);
            }

            lstStoklar.BindingContext = ListStoklar;
            // The bar hides only after the results are bound.
            sbcAra.IsVisible = false;
        }

        async void lstStoklar_onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            Models.Stok selectedItem = (Models.Stok)e.SelectedItem;
            // Clearing the selection re-raises this handler with null, which the guard skips.
            lstStoklar.SelectedItem = null;
            InventoryListIOPage page = new InventoryListIOPage(selectedItem.Id);
            await Navigation.PushPopupAsync(page);
        }

    }
}
