/*
 * Builds the side menu page. Its constructor loads the XAML, binds a view model that holds a fixed
 * list of eleven entries, and exposes the list control through the public ListView field so the
 * hosting page can handle selection. Each entry pairs a title and icon with the page type to open.
 * A back press on this page skips any detail navigation and goes straight to the close-app prompt.
 */
using ObsaLor.Views.Bank;
using ObsaLor.Views.Cash;
using ObsaLor.Views.Check;
using ObsaLor.Views.Customer;
using ObsaLor.Views.Inventory;
using ObsaLor.Views.Invoice;
using ObsaLor.Views.Order;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ObsaLor.Views.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageMaster : ContentPage
    {
        /// <summary>
        /// This is null until the constructor's last step, so selection handlers can only be
        /// attached after the page is built.
        /// </summary>
        public ListView ListView;

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
                if (answer)
                {
                    var activity = (Android.App.Activity)Xamarin.Forms.Forms.Context;
                    activity.FinishAffinity();
                }
            });
            // Returning true always consumes the press; the app ends only through FinishAffinity,
            // after the user picks "Evet".
            return true;
        }
        public MainPageMaster()
        {
            InitializeComponent();

            Icon = "menu.png";

            this.BindingContext = new MainPageMasterViewModel();
            ListView = MenuItemsListView;
        }

        class MainPageMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<MainPageMenuItem> MenuItems { get; set; }

            public MainPageMasterViewModel()
            {
                // Id values follow list order, from 0 to 10. When an entry is chosen, its
                // TargetType is created through Activator.CreateInstance and cast to Page, so each
                // type needs a public parameterless constructor.
                MenuItems = new ObservableCollection<MainPageMenuItem>(new[]
                {
                    new MainPageMenuItem { Id = 0, Title = "Ana Menü", IconSource = "home.png" , TargetType=typeof(MainPageDetail)},
                    new MainPageMenuItem { Id = 1, Title = "Stok Kartları", IconSource = "stok.png", TargetType=typeof(InventoryPage) },
                    new MainPageMenuItem { Id = 2, Title = "Cari Kartları", IconSource = "cari.png", TargetType=typeof(CustomerPage) },
                    new MainPageMenuItem { Id = 3, Title = "Kasa İşlemleri", IconSource = "kasa.png", TargetType=typeof(CashPage) },
                    new MainPageMenuItem { Id = 4, Title = "Banka İşlemleri", IconSource = "banka.png", TargetType=typeof(BankPage) },
                    new MainPageMenuItem { Id = 5, Title = "Çek İşlemleri", IconSource = "cek.png", TargetType=typeof(CheckListPage) },
                    new MainPageMenuItem { Id = 6, Title = "Ürün Gezgini", IconSource = "gezgin.png", TargetType=typeof(InventoryListPage) },
                    new MainPageMenuItem { Id = 7, Title = "Stok Gezgini", IconSource = "gezgin.png", TargetType=typeof(InventoryMovementGezgin) },
                    new MainPageMenuItem { Id = 8, Title = "Alışveriş Sepeti", IconSource = "sepet.png", TargetType=typeof(OrderPage) },
                    new MainPageMenuItem { Id = 9, Title = "Sipariş Listesi", IconSource = "siparis.png", TargetType=typeof(OrderListPage) },
                    new MainPageMenuItem { Id = 10, Title = "Fatura Listesi", IconSource = "fatura.png", TargetType=typeof(InvoiceListPage) }
                });
            }
            #region INotifyPropertyChanged Implementation
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName fills in the name of the calling property. The null check covers
            /// the case of no subscribers, when the event field is null.
            /// </summary>
            void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                if (PropertyChanged == null)
                    return;

                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
    }
}
