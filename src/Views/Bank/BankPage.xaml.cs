/*
 * Shows bank transaction records limited to the user's branches, with search, editing and
 * deletion. The constructor and every return from an editor page run LoadData, which shows a
 * loading popup, searches BankaDB by CariAdi, keeps only matching branches in the shared ListBanka
 * collection and binds it to the list. Each toolbar or context action opens BankIOPage with a
 * numeric code, and its Disappearing event reloads the list using the current search text.
 * Deletion checks KUL.Siler, asks for confirmation, deletes through BankaDB, writes a SilLog entry
 * and then updates the list.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using static ObsaLor.Services.General;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Bank
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankPage : ContentPage
    {
        /// <summary>
        /// Returning true cancels the default back navigation, so the app closes only after the
        /// user confirms.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // The override must return synchronously, so the awaited alert is queued on the main
            // thread instead of blocking the return value.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
                if (result)
                {
                    var activity = (Android.App.Activity)Xamarin.Forms.Forms.Context;
                    activity.FinishAffinity();
                }
            });
            return true;
        }
        /// <summary>
        /// ObservableCollection makes the bound list refresh when records are added or removed,
        /// including the single Remove after a delete.
        /// </summary>
        private readonly IList<Banka> ListBanka = new System.Collections.ObjectModel.ObservableCollection<Banka>();
        public BankPage()
        {
            InitializeComponent();
            LoadData("");
        }
        private void lstBanka_onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with null, and this guard ends
            // that second call.
            if (e.SelectedItem == null)
                return;
            lstBanka.SelectedItem = null;
        }
        /// <summary>
        /// An empty kriter loads without a name filter, which is how the constructor calls it.
        /// </summary>
        private async void LoadData(string kriter)
        {
            var LoadPopup = new LoadingPopupPage();
            // The popup is pushed before the search and popped at the end, so it stays up for the
            // whole load.
            await Navigation.PushPopupAsync(LoadPopup);
            BankaDB _db = new BankaDB();
            Banka BankaKriter = new Banka();
            BankaKriter.CariAdi = kriter;
            var data = await _db.Search(BankaKriter);
            // Clearing before refilling keeps repeated reloads from duplicating rows.
            ListBanka.Clear();
            foreach (var banka in data)
            {
                // A record is kept only when its SubeId, as text, is found in KUL.Subeler, and -1
                // means it was not found.
                int indx = KUL.Subeler.IndexOf(banka.SubeId.ToString());
                if (indx != -1)
                {
                    ListBanka.Add(banka);
                }
            }
            // When a non-empty search finds nothing, the search box stays visible so the user can
            // try again.
            if ((kriter != "") && (ListBanka.Count == 0))
                scbAra.IsVisible = true;
            lstBanka.BindingContext = ListBanka;
            await Navigation.PopPopupAsync();
        }
        public void btnAHavale_Clicked(object sender, EventArgs e)
        {
            var page = new BankIOPage(270);
            // Leaving the editor page in any way triggers a reload, so the list reflects saved
            // changes.
            page.Disappearing += BankPageActive;
            Navigation.PushAsync(page);
        }
        public void btnGHavale_Clicked(object sender, EventArgs e)
        {
            var page = new BankIOPage(280);
            page.Disappearing += BankPageActive;
            Navigation.PushAsync(page);
        }
        public void btnKKAlis_Clicked(object sender, EventArgs e)
        {
            var page = new BankIOPage(740);
            page.Disappearing += BankPageActive;
            Navigation.PushAsync(page);
        }
        public void btnKKSatis_Clicked(object sender, EventArgs e)
        {
            var page = new BankIOPage(650);
            page.Disappearing += BankPageActive;
            Navigation.PushAsync(page);
        }
        public void btnAra_Clicked(object sender, EventArgs e)
        {
            scbAra.IsVisible = true;
        }
        public void sbcAra_KeyPress(object sender, EventArgs e)
        {
            // The search runs with the entered text, and the box is hidden straight away. LoadData
            // may show it again if nothing matched.
            LoadData(scbAra.Text);
            scbAra.IsVisible = false;
        }
        public void btnDuzelt_Clicked(object sender, EventArgs e)
        {
            MenuItem itm = (MenuItem)sender;
            Banka banka = (Banka)itm.CommandParameter;
            // The editor id joins the digits of Tur and Id. For example, Tur 65 with Id 12 gives
            // "6512", or 6512. Convert.ToInt32 throws if the joined digits exceed the int range.
            string id = banka.Tur.ToString() + banka.Id.ToString();
            var page = new BankIOPage(Convert.ToInt32(id));
            page.Disappearing += BankPageActive;
            Navigation.PushAsync(page);
        }
        void BankPageActive(object sender, EventArgs e)
        {
            LoadData(scbAra.Text);
        }
        public async void btnSil_Clicked(object sender, EventArgs e)
        {
            MenuItem itm = (MenuItem)sender;
            Banka bnk = (Banka)itm.CommandParameter;
            // Users whose KUL.Siler is not exactly "Evet" are stopped before any confirmation or
            // database call.
            if (KUL.Siler != "Evet")
            {
                await DisplayAlert("Bilgi", "Silme yetkiniz yoktur", "Tamam");
                return;
            }
            bool result = await DisplayAlert("Dikkat", "Seçilen Kaydı Silmek İstiyormusunuz?", "Evet", "Hayır");
            // The delete key uses the same Tur-then-Id joining as editing, parsed as Int64.
            var id = bnk.Tur.ToString() + bnk.Id.ToString();
            if (result == true)
            {
                BankaDB _db = new BankaDB();
                var r = await _db.Delete(Convert.ToInt64(id));
                // If the delete fails, its message is shown and nothing is logged or removed from
                // the list.
                if (!r.sonuc)
                {
                    await DisplayAlert("Hata", r.mesaj, "Tamam");
                    return;
                }
                string Log = "";
                Log = Log + "Türü        : " + bnk.Tur + System.Environment.NewLine;
                Log = Log + "ID          : " + bnk.Id + System.Environment.NewLine;
                Log = Log + "Fiş Türü    : " + bnk.IslemTuru + System.Environment.NewLine;
                Log = Log + "Tarih       : " + bnk.Tarih.ToShortDateString() + System.Environment.NewLine;
                Log = Log + "İşlem No    : " + bnk.BelgeNosu + System.Environment.NewLine;
                Log = Log + "Belge No    : " + bnk.BelgeNosu + System.Environment.NewLine;
                Log = Log + "Banka Id    : " + bnk.BankaId + System.Environment.NewLine;
                Log = Log + "Ref. Id     : " + bnk.BankaId + System.Environment.NewLine;
                Log = Log + "Cari Id     : " + bnk.CariId + System.Environment.NewLine;
                Log = Log + "Açıklama    : " + bnk.Aciklama + System.Environment.NewLine;
                Log = Log + "Tutar       : " + bnk.Tutar + System.Environment.NewLine;
                Log = Log + "Tipi        : Banka İşlemi " + System.Environment.NewLine;
                SilLog s = new SilLog{
                    Sistem="Banka İşleme", Islem="Silindi", Tur=bnk.Tur, Id=bnk.Id, Kod=bnk.BelgeNosu,
                    Belge=bnk.BelgeNosu, Ad=bnk.IslemTuru, Notlar=Log
                 };
                General.SilLogKaydet(s);
                // Records with Tur 65 trigger a full reload from the database. Other types are
                // only removed from the bound collection.
                if (bnk.Tur == 65)
                {
                    LoadData(scbAra.Text);
                }
                else
                {
                    ListBanka.Remove(bnk);
                }
            }
        }
        public void btnEkstre_Clicked(object sender, EventArgs e)
        {

        }
    }
}
