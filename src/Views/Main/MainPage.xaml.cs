/*
 * Runs the app's side menu and detail area. Choosing a menu entry builds a new navigation stack
 * for that entry's page type, styles its bar and sets it as the detail, then hides the menu. The
 * back button goes to the detail's pages first; otherwise the user is asked before the whole app
 * closes.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// The page shown handles the back press first, so a page pushed in the detail goes back
        /// one page. Else returning true consumes it; the alert runs afterwards, so the app
        /// closes only after an explicit "Evet".
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Detail.SendBackButtonPressed())
                return true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
                if (answer)
                {
                    var activity = (Android.App.Activity)Xamarin.Forms.Forms.Context;
                    activity.FinishAffinity();
                }
            });
            return true;
        }
        public MainPage()
        {
            InitializeComponent();

            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        /// <summary>
        /// Takes the same steps as a menu selection, but for a type the caller supplies. pageName
        /// must derive from Page and have a public parameterless constructor, or CreateInstance or
        /// the cast throws.
        /// </summary>
        public void NavigateTo(Type pageName, string title)
        {
            var newPage = new NavigationPage
            {
                Title = title,
            };
            newPage.PushAsync((Page)Activator.CreateInstance(pageName));
            newPage.BarBackgroundColor = Color.FromRgb(35, 34, 34);
            newPage.BarTextColor = Color.White;
            Detail = newPage;
            IsPresented = false;
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MainPageMenuItem;
            if (item == null)
            {
                return;
            }

            var page = new NavigationPage
            {
                Title = item.Title
            };
            page.PushAsync((Page)Activator.CreateInstance(item.TargetType));
            page.BarBackgroundColor = Color.FromRgb(35, 34, 34);
            page.BarTextColor = Color.White;
            Detail = page;

            IsPresented = false;

            // Clearing the selection lets the same entry be chosen again, since ItemSelected fires
            // only on a change; the null this raises is caught by the check above.
            MasterPage.ListView.SelectedItem = null;
        }
    }
}
