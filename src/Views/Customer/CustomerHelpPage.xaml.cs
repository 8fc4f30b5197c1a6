/*
 * Searches customers by the typed name, keeps only those whose SubeId appears in KUL.Subeler, and
 * lets the user pick one. The pick is stored in donCari, which callers read once this popup
 * closes.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using static ObsaLor.Services.General;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerHelpPage : PopupPage
    {
        readonly IList<Cari> ListCariler = new ObservableCollection<Cari>();
        /// <summary>
        /// Starts as an empty Cari, so a caller reading it after the popup closes without a pick
        /// gets that instance, not null.
        /// </summary>
        public Cari donCari = new Cari();
        public CustomerHelpPage()
        {
            InitializeComponent();
        }

        public async void sbcAra_KeyPress(object sender, EventArgs e)
        {
            // Loading popup sits on top during the search and is removed by the pop at the end.
            await Navigation.PushPopupAsync(new LoadingPopupPage());
            CariDB cariDB = new CariDB();
            var cari = new Cari();
            cari.Adi = scbAra.Text;
            var cariler = await cariDB.Search(cari);
            ListCariler.Clear();
            foreach (var item in cariler)
            {
                // SubeId is compared as a string; IndexOf returning -1 means the branch is absent,
                // so the customer is skipped.
                var subeindex = KUL.Subeler.IndexOf(item.SubeId.ToString());
                if (subeindex != -1)
                {
                    ListCariler.Add(item);
                }
            }
            lstCariler.BindingContext = ListCariler;
            await Navigation.PopPopupAsync();
        }

        public async void btnSec_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        public void onSelected(object sender,  SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                donCari = (Cari)e.SelectedItem;
                // Closes without awaiting, after donCari already holds the selection.
                Navigation.PopPopupAsync();
            }
        }
    }
}
