/*
 * Loads invoice records from FaturaDB into a list, lets the user open or delete one or search by
 * name, and asks before closing the app on back. LoadData refills one shared collection behind a
 * loading popup, and the delete and search handlers both work through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static ObsaLor.Models.Fatura;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using ObsaLor.Views.Order;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Invoice
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InvoiceListPage : ContentPage
	{
		/// <summary>
		/// Returning true consumes the back press at once; the confirmation runs later on the main
		/// thread, and only a yes answer finishes the Android activity.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				var answer = await DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
				if (answer)
				{
					var activity = (Android.App.Activity)Forms.Context;
					activity.FinishAffinity();
				}
			});
			return true;
		}

		/// <summary>
		/// Cleared and refilled in place, so the list binding keeps the same instance.
		/// </summary>
		readonly IList<WFMaster> ListFaturalar = new ObservableCollection<WFMaster>();

		public InvoiceListPage()
		{
			InitializeComponent();
			LoadData("");
		}

		/// <summary>
		/// Clearing the selection after navigating fires this handler again with null, which the
		/// early return absorbs.
		/// </summary>
		private void lstFaturalar_onSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
				return;

			var fMaster = (WFMaster)e.SelectedItem;
			if (fMaster.Id == 0)
			{
				DisplayAlert("Hata", "İstenilen belge bulunamadı", "Tamam");
				LoadData("");
				return;
			}

			Navigation.PushAsync(new OrderIOPage(fMaster.Id, 11));
			lstFaturalar.SelectedItem = null;
		}

		public void btnDuzelt_Clicked(object sender, EventArgs e)
		{
			var mi = ((MenuItem)sender);
			WFMaster fMaster = (WFMaster)mi.CommandParameter;
			if (fMaster.Id == 0)
			{
				DisplayAlert("Hata", "İstenilen belge bulunamadı", "Tamam");
				LoadData("");
				return;
			}
		}

		public async void btnSil_Clicked(object sender, EventArgs e)
		{
			var mi = ((MenuItem)sender);
			WFMaster fMaster = (WFMaster)mi.CommandParameter;
			var answer = await DisplayAlert("Dikkat", "Seçilen Kaydı Silmek İstiyormusunuz?", "Evet", "Hayır");
			if (answer)
			{
				var loadingPage = new LoadingPopupPage();
				await Navigation.PushPopupAsync(loadingPage);

				var faturaDb = new FaturaDB();
				var result = await faturaDb.Delete(fMaster.Id);

				// The popup closes before the result check, so it never stays open on failure.
				await Navigation.PopPopupAsync();

				if (!result.sonuc)
				{
					await DisplayAlert("Hata", result.mesaj, "Tamam");
					return;
				}
				ListFaturalar.Remove(fMaster);
				await DisplayAlert("Bilgi", "Kayıt Silindi", "Tamam");
			}
		}

		/// <summary>
		/// Callers don't await this, so the constructor returns before data arrives.
		/// </summary>
		async void LoadData(string kriter)
		{
			var loadingPage = new LoadingPopupPage();
			await Navigation.PushPopupAsync(loadingPage);
			var fDb = new FaturaDB();
			var fMaster = new WFMaster();
			fMaster.CariAdi = kriter;
			fMaster.Pda = General.PDA;
			var faturalar = await fDb.Search(fMaster);

			ListFaturalar.Clear();
			foreach (var item in faturalar)
			{
				ListFaturalar.Add(item);
			}
			// A non-empty search with no hits keeps the search bar visible.
			if (kriter != "" && ListFaturalar.Count == 0)
			{
				scbAra.IsVisible = true;
			}

			lstFaturalar.BindingContext = ListFaturalar;
			await Navigation.PopPopupAsync(true);
		}

		public void btnAra_Clicked(object sender, EventArgs e)
		{
			scbAra.IsVisible = true;
		}

		public void sbcAra_KeyPress(object sender, EventArgs e)
		{
			LoadData(scbAra.Text);
			scbAra.IsVisible = false;
		}


	}
}
