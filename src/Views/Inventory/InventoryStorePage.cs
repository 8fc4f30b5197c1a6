/*
 * Popup page that, given an id, fetches records through StokDB.Store, binds them to lstEkstre and
 * puts the first record's StokAdi in txtStok; a button closes it.
 */
namespace ObsaLor.Views.Inventory
{
    using System;
    using ObsaLor.Models;
    using ObsaLor.Services;
    using Rg.Plugins.Popup.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryStorePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public InventoryStorePage()
        {
            InitializeComponent();
        }

        public InventoryStorePage(int Idd)
        {
            InitializeComponent();
            // LoadData is not awaited, so the page shows before data arrives; the parameterless
            // constructor loads nothing.
            LoadData(Idd);
        }

        private async void LoadData(int Id)
        {
            try
            {
                var stokServis = new StokDB();
                var lst = await stokServis.Store(Id);

                lstEkstre.BindingContext = lst;
                // Only the first item is read; an empty result leaves txtStok unchanged.
                foreach (var item in lst)
                {
                    txtStok.Text = item.StokAdi;
                    break;
                }
            }
            catch (Exception ex)
            {
                // Any fetch failure appears as an alert showing the exception message.
                await DisplayAlert("", ex.Message, "Tamam");
            }
        }

        private void btnVazgec_Clicked(object sender, EventArgs e)
        {
            // Closes this popup.
            Navigation.PopPopupAsync();
        }
    }
}
