/*
 * Lists cash records on a Xamarin.Forms page and lets the user search them, open them for adding
 * or editing in CashIOPage, and delete them. The constructor and every later refresh go through
 * LoadData, which shows a loading popup, searches by account name, keeps only records from the
 * user's branches in KUL.Subeler, and binds the shared ListKasa collection to the list view. Each
 * child page's Disappearing event reloads the list using the current search text. A delete first
 * checks the user's permission flag, then deletes through KasaDB, writes a SilLog entry and
 * removes the record from the local list.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using ObsaLor.Views.Loading;
using ObsaLor.Models;
using ObsaLor.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using static ObsaLor.Services.General;

namespace ObsaLor.Views.Cash
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CashPage: ContentPage
	{
        /// <summary>
        /// Returning true consumes the back press. The confirmation dialog runs in a main-thread
        /// callback because this override cannot await it.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var questionResult = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
                if (questionResult == true)
                {
                    // Casts Forms.Context to an Android Activity, so this exit path works only on
                    // Android. FinishAffinity closes the whole activity stack.
                    var _Activity = (Android.App.Activity)Xamarin.Forms.Forms.Context;
                    _Activity.FinishAffinity();
                }
            });

            return true;
        }

        /// <summary>
        /// LoadData refills this collection and btnSil_Clicked removes from it. Because it is an
        /// ObservableCollection, the bound list view updates after a removal without rebinding.
        /// </summary>
        readonly IList<Kasa> ListKasa = new ObservableCollection<Kasa>();

		public CashPage ()
		{
			InitializeComponent ();
			LoadData("");
		}

		/// <summary>
		/// Clearing the selection stops a tapped row from staying highlighted. The null check ends
		/// the second call that the reset itself raises.
		/// </summary>
		void lstKasa_onSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem==null)
				return;

			lstKasa.SelectedItem = null;
		}

		/// <summary>
		/// Callers cannot await this async void method, so a reload that starts while another is
		/// running will interleave with it.
		/// </summary>
		async void LoadData(string kriter)
		{
			var loader = new LoadingPopupPage();
			await Navigation.PushPopupAsync(loader);

			KasaDB ds = new KasaDB();
            Kasa kasaKriter =new Kasa();
            kasaKriter.CariAdi=kriter;
			var data = await ds.Search(kasaKriter);
            ListKasa.Clear();
			foreach (var k in data)
            {
                // Keeps a record only if its branch id, as text, appears in KUL.Subeler. For
                // example, a record with SubeId 3 is kept only when "3" is in the list.
                var indx = KUL.Subeler.IndexOf(k.SubeId.ToString());
                if (indx != -1)
                {
				    ListKasa.Add (k);
                }
			}

            // A non-empty search that finds nothing reopens the search bar so the user can try
            // again. An empty criterion leaves the bar hidden.
            if (kriter!="" && ListKasa.Count==0)
            {
                scbAra.IsVisible=true;
            }
			
			lstKasa.BindingContext = ListKasa;
			await Navigation.PopPopupAsync();

		}
 
 		public void btnTahsilat_Clicked(object sender, EventArgs e)
		{
			// Every CashIOPage opened from here refreshes this list when it disappears, so edits
			// appear on return.
			var s = new CashIOPage ( 290);
			s.Disappearing += new EventHandler (CashPageActive);
			Navigation.PushAsync(s);
		}

		public void btnOdeme_Clicked(object sender, EventArgs e)
		{
			var s = new CashIOPage ( 300);
			s.Disappearing += new EventHandler (CashPageActive);
			Navigation.PushAsync(s);
		}
		
		public void btnAra_Clicked(object sender, EventArgs e)
        {
            scbAra.IsVisible=true;
        }

        public void sbcAra_KeyPress(object sender, EventArgs e)
        {
            LoadData(scbAra.Text);
            // The search runs before the bar is hidden. LoadData may show the bar again if the
            // search finds nothing.
            scbAra.IsVisible=false;
        }

        public void btnDuzelt_Clicked(object sender, EventArgs e)
		{
			var mi = ((MenuItem)sender);
            var kasa = ((Kasa)mi.CommandParameter);
			// Builds the record key by joining the digits of Tur and Id. For example, Tur 2 and Id
			// 45 give "245", which becomes 245.
			string id = kasa.Tur.ToString()+kasa.Id.ToString();
			var s = new CashIOPage ( Convert.ToInt32(id));
			s.Disappearing += new EventHandler (CashPageActive);
 			Navigation.PushAsync(s);
		}

		void CashPageActive(object sender, EventArgs e)
		{
			LoadData(scbAra.Text);
		}

		public void btnEkstre_Clicked(object sender, EventArgs e)
		{
		}

		public async void btnSil_Clicked(object sender, EventArgs e)
		{
            var mi = ((MenuItem)sender);
            var kasa = ((Kasa)mi.CommandParameter);

            // Deletion is allowed only when the permission flag is exactly "Evet".
            if (KUL.Siler!="Evet")
            {
                await DisplayAlert("Bilgi", "Silme yetkiniz yoktur", "Tamam");
                return;
            }

            var cevap = await DisplayAlert("Dikkat", "Seçilen Kaydı Silmek İstiyormusunuz?", "Evet", "Hayır");
			// Uses the same joined key as editing, but it is parsed as Int64 here.
			string id = kasa.Tur.ToString()+kasa.Id.ToString();
			if (cevap == true)
			{
				KasaDB ds = new KasaDB();
				var retVal = await ds.Delete(Convert.ToInt64(id));
                // On failure the error message is shown, and the list and log are left unchanged.
                if (!retVal.sonuc)
                {
                    await DisplayAlert("Hata", retVal.mesaj, "Tamam");
                    return;
                }
                // Log Kaydı
                string Log= "";
                Log = Log+"Türü        : "+kasa.Tur+Environment.NewLine;
                Log = Log+"ID          : "+kasa.Id+Environment.NewLine;
                Log = Log+"Fiş Türü    : "+kasa.IslemTuru+Environment.NewLine;
                Log = Log+"Tarih       : "+kasa.Tarih.ToShortDateString()+Environment.NewLine;
                Log = Log+"İşlem No    : "+kasa.BelgeNosu+Environment.NewLine;
                Log = Log+"Belge No    : "+kasa.BelgeNosu+Environment.NewLine;
                Log = Log+"Banka Id    : "+kasa.KasaId+Environment.NewLine;
                Log = Log+"Ref. Id     : "+kasa.KasaId+Environment.NewLine;
                Log = Log+"Cari Id     : "+kasa.CariId+Environment.NewLine;
                Log = Log+"Açıklama    : "+kasa.Aciklama+Environment.NewLine;
                Log = Log+"Tutar       : "+kasa.Tutar+Environment.NewLine;
                Log = Log+"Tipi        : Kasa İşlemi "+Environment.NewLine;
                var s = new SilLog
                {
                  Sistem = "Banka İşleme",
                  Islem = "Silindi",
                  Tur = kasa.Tur,
                  Id = kasa.Id,
                  Kod = kasa.BelgeNosu,
                  Belge = kasa.BelgeNosu,
                  Ad = kasa.IslemTuru,
                  Notlar = Log
              };
              General.SilLogKaydet(s);
              // Removes the record locally instead of reloading from the database.
              ListKasa.Remove(kasa);
			}
		}
	}
}
