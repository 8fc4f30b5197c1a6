/*
 * Shows the result of StokDB.Ekstre for a given Id in a list: the Id constructor starts loading
 * behind a loading popup and binds the result to the list, and the cancel button closes the page.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Inventory
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InventoryEkstrePage : ContentPage
	{
		public InventoryEkstrePage()
		{
			InitializeComponent ();
		}
        public InventoryEkstrePage(int Id)
        {
            InitializeComponent();
            // LoadData is async void, so the constructor returns before the data arrives, and its
            // errors are caught inside it.
            LoadData(Id);
        }
        async void LoadData(int Id)
        {
            await Navigation.PushPopupAsync(new LoadingPopupPage());
            try
            {
                var sdb = new StokDB();
                var model = await sdb.Ekstre(Id);
                lstEkstre.BindingContext = model;

            }
            catch (System.Exception x)
            {
                await DisplayAlert("", x.Message, "Tamam");
            }
            // The exception is caught above, so the loading popup is removed after both success
            // and failure.
            await Navigation.PopPopupAsync();

        }
        private void btnVazgec_Clicked(object sender, System.EventArgs e)
        {
            // This closes the page only if it was pushed modally.
            Navigation.PopModalAsync();
        }

        private void lstEkstre_onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            // Clearing the selection raises this event again with null, which the check above
            // ignores, so rows never stay highlighted.
            lstEkstre.SelectedItem = null;

        }
    }
}
