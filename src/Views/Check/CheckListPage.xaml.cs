/*
 * Lists the cheque and promissory note records the current user may see, and lets the user search,
 * add, edit and delete them. LoadData searches by account name and keeps only records from the
 * user's branches. It refills one observable collection that is bound to the list view, so the UI
 * follows adds, removes and clears. Add and edit open CheckIOPage, and when that page disappears
 * the list reloads with the current search text.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Check
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckListPage : ContentPage
    {
        readonly IList<CekSenetKart> ListCek = new ObservableCollection<CekSenetKart>();
        public CheckListPage()
        {
            InitializeComponent();
            // An empty criterion loads every record the search returns and never forces the search
            // bar open.
            LoadData("");
        }
        void lstCek_onSelected(object sender, SelectedItemChangedEventArgs e) {
            if (e.SelectedItem == null) return;
            // Clearing the selection fires this handler again with null, which the guard above
            // ignores.
            lstCek.SelectedItem = null;
        }

        public async void btnSil_Clicked(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            CekSenetKart cek = (CekSenetKart)mi.CommandParameter;
            if (General.KUL.Siler != "Evet")
            {
                await DisplayAlert("Bilgi", "Silme yetkiniz yoktur", "Tamam");
                return;
            }
            bool answer = await DisplayAlert("Dikkat", "Seçilen Kaydı Silmek İstiyormusunuz?", "Evet", "Hayır");
            if (answer)
            {
                CekSenetDB db = new CekSenetDB();
                ApiRetval ret = await db.Delete(cek.a_id);
                // On failure the item stays in the list, so the list matches the server.
                if (!ret.sonuc) { await DisplayAlert("Hata", ret.mesaj, "Tamam"); return; }
                ListCek.Remove(cek);
            }
        }
        private async void LoadData(string kriter)
        {
            LoadingPopupPage popup = new LoadingPopupPage();
            await Navigation.PushPopupAsync(popup);

            CekSenetDB db = new CekSenetDB();
            CekSenetKart kart = new CekSenetKart();
            kart.a_cariAdi = kriter;
            var cekler = await db.Search(kart);
            ListCek.Clear();
            foreach (CekSenetKart cek in cekler)
            {
                // A record is kept only when its branch id, as text, is found in the user's
                // Subeler.
                int ix = General.KUL.Subeler.IndexOf(cek.a_subeId.ToString());
                if (ix != -1)
                    ListCek.Add(cek);
            }
            // A search with no matches leaves the bar visible so the user can try again.
            if (kriter != "" && ListCek.Count == 0) scbAra.IsVisible = true;

            lstCek.BindingContext = ListCek;
            await Navigation.PopPopupAsync();
        }
        public void btnAra_Clicked(object sender, System.EventArgs e)
        {
            scbAra.IsVisible = true;
        }
        public void sbcAra_KeyPress(object sender, System.EventArgs e)
        {
            LoadData((scbAra.Text ?? "").Replace("'", ""));
            // This runs once LoadData reaches its first await, so LoadData can still make the bar
            // visible again afterwards.
            scbAra.IsVisible = false;
        }
        public void btnEkle_Clicked(object sender, System.EventArgs e)
        {
            CheckIOPage page = new CheckIOPage(0);
            page.Disappearing += CheckListPageActive;
            Navigation.PushAsync(page);
        }

        public void btnDuzelt_Clicked(object sender, System.EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            CekSenetKart cek = (CekSenetKart)mi.CommandParameter;
            CheckIOPage page = new CheckIOPage(cek.a_id);
            page.Disappearing += CheckListPageActive;
            Navigation.PushAsync(page);
        }

        private void CheckListPageActive(object sender, EventArgs e)
        {
            LoadData(scbAra.Text);
        }
    }
}
