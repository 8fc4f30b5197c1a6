/*
 * Lists orders in a page and lets the user search, open or delete them. LoadData asks
 * SiparisDB.Search for records matching a customer-name criterion and this device's PDA value,
 * behind a loading popup, and refills one shared collection. Selecting a row opens OrderIOPage for
 * its Id, and a menu item deletes an order after a permission check and confirmation. The back
 * button asks before closing the whole app.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using ObsaLor.Models;
using static ObsaLor.Models.Siparis;
using ObsaLor.Services;
using ObsaLor.Views.Loading;

namespace ObsaLor.Views.Order
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderListPage : ContentPage
    {
        /// <summary>
        /// One collection instance is cleared and refilled by LoadData and trimmed by
        /// btnSil_Clicked; being observable, it raises change notifications on each edit.
        /// </summary>
        private readonly IList<WSMaster> ListSiparis = new ObservableCollection<WSMaster>();
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
                if (result)
                {
                    var activity = (Android.App.Activity)Forms.Context;
                    activity.FinishAffinity();
                }
            });
            // Returning true suppresses the default back navigation, so only the prompt's answer
            // decides whether the app closes.
            return true;
        }
        public OrderListPage()
        {
            InitializeComponent();
            LoadData("");
        }

        private void lstSiparis_onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            var siparis = (WSMaster)e.SelectedItem;
            // An Id of 0 is treated as a missing record, and the list is reloaded unfiltered.
            if (siparis.Id == 0)
            {
                DisplayAlert("Hata","İstenilen belge bulunamadı","Tamam");
                LoadData("");
                return;
            }
            Navigation.PushAsync(new OrderIOPage(siparis.Id,33));
            // Clearing the selection lets the same row be tapped again; the resulting event
            // arrives with a null item and returns at the first check.
            lstSiparis.SelectedItem = null;
        }

        private async void LoadData(string kriter)
        {
            await Navigation.PushPopupAsync(new LoadingPopupPage());
            SiparisDB siparisDB = new SiparisDB();
            var sMaster = new WSMaster();
            sMaster.CariAdi = kriter;
            sMaster.Pda = General.PDA;
            var Liste = await siparisDB.Search(sMaster);
            ListSiparis.Clear();
            foreach (var item in Liste)
            {
                ListSiparis.Add(item);
            }
            // A search that finds nothing keeps the search bar visible so the user can retry; an
            // empty criterion never shows it.
            if (kriter != "" && ListSiparis.Count == 0)
            {
                scbAra.IsVisible = true;
            }
            lstSiparis.BindingContext = ListSiparis;
            await Navigation.PopPopupAsync();
        }

        public void btnAra_Clicked(object sender, EventArgs e)
        {
            scbAra.IsVisible = true;
        }

        public async void btnSil_Clicked(object sender, EventArgs e)
        {
            var menuitem = (MenuItem)sender;
            var siparis = (WSMaster)menuitem.CommandParameter;
            // Only the exact value "Evet" grants deletion.
            if (General.KUL.Siler != "Evet")
            {
                await DisplayAlert("Bilgi", "Silme yetkiniz yoktur", "Tamam");
                return;
            }
            if (await DisplayAlert("Dikkat", "Seçilen Kaydı Silmek İstiyormusunuz?", "Evet", "Hayır"))
            {
                await Navigation.PushPopupAsync(new LoadingPopupPage());
                SiparisDB siparisDB = new SiparisDB();
                var result = await siparisDB.Delete(siparis.SiparisId);
                await Navigation.PopPopupAsync();
                if (!result.sonuc)
                {
                    await DisplayAlert("Hata", result.mesaj, "Tamam");
                }
                else
                {
                    // The row is removed locally only after the server reports success, without
                    // reloading.
                    ListSiparis.Remove(siparis);
                }
            }
        }
        public void sbcAra_KeyPress(object sender, EventArgs e)
        {
            LoadData(scbAra.Text);
            // LoadData is not awaited, so the bar hides at once and may reappear when an empty
            // result arrives.
            scbAra.IsVisible = false;
        }
    }
}
