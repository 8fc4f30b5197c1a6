namespace ObsaLor.Views.Inventory
{
    using System;
    using ObsaLor.Models;
    using ObsaLor.Services;
    using Rg.Plugins.Popup.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class InventoryStorePage : global::Rg.Plugins.Popup.Pages.PopupPage
    {
        public InventoryStorePage()
        {
            InitializeComponent();
        }

        public InventoryStorePage(Int32 Idd)
        {
            InitializeComponent();
            // Async void, so the pop-up can appear before rows arrive; load errors surface only as
            // the alert.
            LoadData(Idd);
        }

        private async void LoadData(Int32 Id)
        {
            try
            {
                var stokServis = new StokDB();
                var stokModel = new Stok();
                var lst = await stokServis.Store(Id);

                // The XAML sets ItemsSource to {Binding}, so this list itself becomes the rows.
                lstEkstre.BindingContext = lst;
                // The title takes the first row's StokAdi; an empty list leaves it blank.
                foreach (var item in lst)
                {
                    txtStok.Text = item.StokAdi;
                    break;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("", ex.Message.ToString(), "Tamam");
            }
        }

        private void btnVazgec_Clicked(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync();
        }
    }
}
