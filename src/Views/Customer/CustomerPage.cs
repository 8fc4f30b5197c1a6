/*
 * Lists Cari records for the current user and lets them search, add, edit, delete and open a
 * statement for them. Typing in the search bar calls LoadData, which runs CariDB.Search on the
 * name and keeps only records whose branch is in General.KUL.Subeler. The kept records go into the
 * ListCariler observable collection, which is bound to the list view. Add, edit and delete are
 * allowed only when the matching KUL permission string is "Evet". A successful delete writes a
 * SilLog entry and removes the record from the collection.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Xaml;
using ObsaLor.Models;
using System.Collections.ObjectModel;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using static ObsaLor.Services.General;
using System.Collections;
using Xamarin.Forms;

namespace ObsaLor.Views.Customer {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerPage : ContentPage {
        /// <summary>
        /// Returning true blocks the default back navigation. The question runs asynchronously, and
        /// if the user confirms, FinishAffinity finishes this activity and those below it in the
        /// task.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            Device.BeginInvokeOnMainThread(async () => {
                //Çıkış Soruluyor;
                var ikiCikis = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
                if (ikiCikis) {
                    var activity = (Activity)Forms.Context;
                    activity.FinishAffinity();
                }

            });
            return true;
        }

        /// <summary>
        /// An observable collection lets Remove after a delete update the bound list without
        /// rebinding. It becomes the list's BindingContext only once LoadData has run.
        /// </summary>
        readonly IList<Cari> ListCariler = new ObservableCollection<Cari>();

        public CustomerPage() {
            InitializeComponent();
        }
        void lstCariler_onSelected(object sender, SelectedItemChangedEventArgs e) {
            // Setting SelectedItem to null raises this handler again with null, and this early
            // return ends that second call.
            if (e.SelectedItem == null) { return; }
            lstCariler.SelectedItem = null;
        }
        /// <summary>
        /// Shows a loading popup while CariDB.Search looks up records by name, then refills
        /// ListCariler from the result.
        /// </summary>
        private async void LoadData(string kriter) {
            var loadinPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(loadinPage);

            CariDB db = new CariDB();
            Cari search = new Cari();
            search.Adi = kriter;

            var result = await db.Search(search);

            await Navigation.PopPopupAsync(true);
            ListCariler.Clear();
            foreach (var item in result) {
                try {
                    // SubeId is compared as a string against the user's branch list, so a SubeId
                    // of 3 is kept only if Subeler contains "3". An exception for one item is
                    // shown in an alert and the loop moves on to the next item.
                    int subeIndex = General.KUL.Subeler.IndexOf(item.SubeId.ToString());
                    if (subeIndex != -1) { ListCariler.Add(item); }
                } catch (Exception ex) {
                    await DisplayAlert("", ex.Message, "Tamam");
                }

            }
            // The search bar is shown again only when a non-empty search finds nothing, so the
            // user can retry. An empty search with no results leaves it hidden.
            if (kriter != "" && ListCariler.Count == 0) { scbAra.IsVisible = true; }
            lstCariler.BindingContext = ListCariler;
        }

        public void btnEkle_Clicked(object sender, EventArgs e) {
            // Permission values must equal "Evet" exactly; any other value, null included, means
            // the user lacks the right.
            if (KUL.CariEkler == "Evet") {
                Navigation.PushAsync(new CustomerIOPage());
            } else {
                DisplayAlert("Bilgi", "Cari kart ekleme yetkiniz yoktur", "Tamam");
            }

        }
        public void btnDuzelt_Clicked(object sender, EventArgs e) {
            var oSender = (MenuItem)sender;
            // The target Cari comes from the MenuItem's CommandParameter, and the cast throws if
            // it holds another type.
            var selectItem = (Cari)oSender.CommandParameter;
            if (KUL.CariDuzelt == "Evet") {
                Navigation.PushAsync(new CustomerIOPage(selectItem.Id));
            } else {
                DisplayAlert("Bilgi", "Cari kart düzeltme yetkiniz yoktur", "Tamam");
            }
            lstCariler.SelectedItem = null;
        }
        public async void btnSil_Clicked(object sender, EventArgs e) {
            var oSender = (MenuItem)sender;
            var secilen = (Cari)oSender.CommandParameter;
            if (KUL.CariSiler != "Evet") {
                await DisplayAlert("Bilgi", "Cari kart silme yetkiniz yoktur", "Tamam");
                return;
            }
            if (await DisplayAlert("Dikkat", "Seçilen Kaydı Silmek İstiyormusunuz?", "Evet", "Hayır")) {
                var loadinPage = new LoadingPopupPage();
                await Navigation.PushPopupAsync(loadinPage);

                CariDB db = new CariDB();
                var result = await db.Delete(secilen.Id);

                await Navigation.PopPopupAsync(true);
                // When the delete fails, its message is shown, and no log is written and the item
                // stays in the list.
                if (!result.sonuc) {
                    await DisplayAlert("Hata", result.mesaj, "Tamam");
                    return;
                }


                // Captures the record's name, address, phone and tax details as a multi-line text,
                // which is stored in the delete log's Notlar field.
                var silAciklama = "Alter. Adı : " + secilen.Adi + Environment.NewLine;
                silAciklama += "Adres 1    : " + secilen.FaturaAdres1 + Environment.NewLine;
                silAciklama += "Adres 2    : " + secilen.FaturaAdres2 + Environment.NewLine;
                silAciklama += "Adres 3    : " + secilen.FaturaAdres3 + Environment.NewLine;
                silAciklama += "Telefon    : " + secilen.FaturaTel + Environment.NewLine;
                silAciklama += "Fax        : " + secilen.FaturaFax + Environment.NewLine;
                silAciklama += "Gsm        : " + secilen.FaturaGsm + Environment.NewLine;
                silAciklama += "Vergi No   : " + secilen.VergiNo + Environment.NewLine;
                silAciklama += "Vergi D.   : " + secilen.VergiDairesi + Environment.NewLine;
                SilLog silLog = new SilLog() {
                        Sistem = "Cari Kartı",
                        Islem = "Silindi",
                        Tur = 1,
                        Id = secilen.Id,
                        Kod = secilen.Kod,
                        Belge = secilen.Kod,
                        Ad = secilen.Adi,
                        Notlar = silAciklama
                    };
                General.SilLogKaydet(silLog);

                // Removing the item from the observable collection takes the row off the bound
                // list view.
                ListCariler.Remove(secilen);
            };
        }
        public async void btnEkstre_Clicked(object sender, EventArgs e) {
            var oSender = (MenuItem)sender;
            var secilen = (Cari)oSender.CommandParameter;
            if (await DisplayAlert("Dikkat", "Ekstre Almak İstiyormusunuz?", "Evet", "Hayır")) {
                // The statement page opens modally for the chosen record's Id.
                await Navigation.PushModalAsync(new CustomerEkstrePage(secilen.Id));
            };
        }
        public void btnAra_Clicked(object sender, EventArgs e) {
            scbAra.IsVisible = true;
        }
        public void sbcAra_KeyPress(object sender, EventArgs e) {
            // Single quotes are stripped and a null Text is treated as empty. LoadData is not
            // awaited, so the bar is hidden before the results arrive.
            LoadData((scbAra.Text ?? "").Replace("'", ""));
            scbAra.IsVisible = false;
        }
    }
}
