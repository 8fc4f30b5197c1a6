using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("ObsaLor.Views.Inventory.InventoryMovementGezgin.xaml", "Views/Inventory/InventoryMovementGezgin.xaml", typeof(global::ObsaLor.Views.Inventory.InventoryMovementGezgin))]

namespace ObsaLor.Views.Inventory {
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\Inventory\\InventoryMovementGezgin.xaml")]
    public partial class InventoryMovementGezgin : global::Xamarin.Forms.ContentPage {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.SearchBar sbcAra;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private global::Xamarin.Forms.ListView lstStoklar;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider != null && global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider(typeof(InventoryMovementGezgin).GetTypeInfo().Assembly.GetName(), "Views/Inventory/InventoryMovementGezgin.xaml") != null) {
                __InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                __InitComponentRuntime();
                return;
            }
            __InitComponentRuntime();
        }

        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(InventoryMovementGezgin));
            sbcAra = this.FindByName<global::Xamarin.Forms.SearchBar>("sbcAra");
            lstStoklar = this.FindByName<global::Xamarin.Forms.ListView>("lstStoklar");
        }
    }
}
