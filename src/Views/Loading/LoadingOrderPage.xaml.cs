using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Loading
{
    public partial class LoadingOrderPage : Rg.Plugins.Popup.Pages.PopupPage
    {

        /// <summary>
        /// Expects mesaj to hold at least four '|'-separated fields; fewer throws
        /// IndexOutOfRangeException here, and a null mesaj throws on Split. Extra fields are ignored.
        /// </summary>
        public LoadingOrderPage(string mesaj)
        {

            InitializeComponent();

            string[] satirlar = mesaj.Split('|');
            lblStok.Text = satirlar[0];
            lblStok1.Text = satirlar[1];
            lblStok2.Text = satirlar[2];
            lblStok3.Text = satirlar[3];

        }

        public void btnDevam_Clicked(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync();
        }

        public void btnSepet_Clicked(object sender, EventArgs e)
        {


            // The pop-up is dismissed without awaiting, so navigation below starts while it may
            // still be closing.
            Navigation.PopPopupAsync();

            // The cast fails unless the application's main page is a MainPage; the exception is
            // then shown in an alert.
            try
            {
                ((ObsaLor.Views.Main.MainPage)Xamarin.Forms.Application.Current.MainPage).NavigateTo(typeof(ObsaLor.Views.Order.OrderPage), "Alışveriş Sepeti");

            }
            catch (Exception ex)
            {
                DisplayAlert("Hata", ex.ToString(), "Tamam");

            }
        }
    }
}
