/*
 * Starts the Xamarin.Forms app by loading its compiled XAML, then shows LoginPage as the main
 * page.
 */
using ObsaLor.Views.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new LoginPage();
        }
    }
}
