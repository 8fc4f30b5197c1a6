/*
 * Detail page that asks the user to confirm before the Android back button closes the app, and
 * otherwise leaves the page open.
 */
using Android.App;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageDetail : ContentPage
    {
        public MainPageDetail()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            // The dialog is awaited on the main thread after this method returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
                if (answer) // kapatsın
                {
                    var context = (Activity)Forms.Context;
                    // Finishes this activity and those below it sharing its affinity.
                    context.FinishAffinity();
                }
            });

            // Returning true consumes the back press.
            return true;
             
        
        }
    }
}
