using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Loading
{
    /// <summary>
    /// The loading popup that pages push around a server call.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public LoadingPopupPage()
        {
            InitializeComponent();
        }
    }
}
