/*
 * Loads a customer's statement for the id given at construction and binds it to a list, and lets
 * the user send that statement or close the modal page; both the load and the send show a loading
 * popup around their service call.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerEkstrePage : ContentPage
    {
        int CariId;
        public CustomerEkstrePage(int Id)
        {
            InitializeComponent();
            // LoadData gets Id as an argument, so it doesn't need CariId, which is assigned after
            // the call.
            LoadData(Id);
            CariId = Id;
        }
        private async void LoadData(int Id)
        {
            await Navigation.PushPopupAsync(new LoadingPopupPage());
            CariDB dbCari = new CariDB();
            List<CariEkstre> ekstre = await dbCari.Ekstre(Id);
            lstEkstre.BindingContext = ekstre;
            await Navigation.PopPopupAsync();
        }
        private void btnVazgec_Clicked(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        private async void btnGonder_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new LoadingPopupPage());
            CariDB dbCari = new CariDB();
            ApiRetval retval = await dbCari.EkstreSend(CariId);
            await Navigation.PopPopupAsync();
            // sonuc picks the alert title; deger is shown as the message either way.
            if (retval.sonuc)
            {
                await DisplayAlert("Bilgi", retval.deger.ToString(), "Tamam");
            }
            else
            {
                await DisplayAlert("Hata", retval.deger.ToString(), "Tamam");
            }
        }
    }
}
