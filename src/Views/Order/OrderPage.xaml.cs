/*
 * Shows the Sepet lines stored on the server for this device (General.PDA), with their totals, and
 * runs the actions on them. Every change goes through a SepetDB call whose parameters are joined
 * with "|". The delete, invoice, order and clear handlers show a LoadingPopupPage while they await
 * that call, pop it afterwards, and call LoadData on success. LoadData replaces the shared
 * General.SepetList and switches the visible sections. The editing, invoicing and ordering
 * handlers then read SepetList[0].CariId and refuse to go on while it is 0.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Customer;
using ObsaLor.Views.Inventory;
using ObsaLor.Views.Loading;
using ObsaLor.Views.Main;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Order
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderPage : ContentPage
	{
		/// <summary>
		/// Returns true at once, so the default back navigation never runs. The question is asked
		/// on the main thread, and a yes calls FinishAffinity, which finishes this activity and the
		/// activities below it that share its affinity.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				var isClose = await this.DisplayAlert("Dikkat", "Programı kapatmak istiyormusunuz?", "Evet", "Hayır");
				if (isClose)
				{
					Android.App.Activity activity = (Android.App.Activity)Forms.Context;
					activity.FinishAffinity();
				}
			});
			return true;
		}

		public OrderPage()
		{
			InitializeComponent();

			// Every section starts hidden until LoadData, which is asynchronous, chooses between
			// the list sections and the empty-cart section.
			sl_Liste.IsVisible = false;
			sl_Cari.IsVisible = false;
			sl_Tutar.IsVisible = false;
			sl_UrunYok.IsVisible = false;

			// LoadData is async void, so the constructor returns before any data arrives.
			LoadData();
		}

		private async void lstStoklar_onSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null) return;

			// Clearing the selection lets the same row be tapped again; the handler then runs
			// again with null and stops at the check above.
			lstStoklar.SelectedItem = null;
			if (General.SepetList[0].CariId == 0) { await DisplayAlert("Dikkat", "Lütfen cari hesap seçiniz", "Tamam"); return; }

			Sepet seçilen = (Sepet)e.SelectedItem;

			InventoryListIOPage page = new InventoryListIOPage(seçilen);

			// Refreshes the list again when the popup closes.
			page.Disappearing += SepetYenile;
			await Navigation.PushPopupAsync(page);
			LoadData();
		}
		private void SepetYenile(object sender, EventArgs e)
		{
			LoadData();
		}

		private async void btnSil_Clicked(object sender, EventArgs e)
		{
			MenuItem mi = (MenuItem)sender;


			Sepet spt = (Sepet)mi.CommandParameter;
			if (await DisplayAlert("Dikkat", "Seçilen Kaydı Silmek İstiyormusunuz?", "Evet", "Hayır"))
			{
				LoadingPopupPage loading = new LoadingPopupPage();
				await Navigation.PushPopupAsync(loading);
				// Delete names the line by device id and the line's Sira, in the form "PDA|Sira".
				string Params = General.PDA + "|" + spt.Sira;
				SepetDB sdb = new SepetDB();
				ApiRetval result = await sdb.Delete(Params);

				// The loading popup is popped before the result is checked, so it also closes when
				// the server reports failure.
				await Navigation.PopPopupAsync();
				if (!result.sonuc)
				{
					await DisplayAlert("Hata", result.mesaj, "Tamam");
					return;
				}
				LoadData();
			}
		}

		private async void btnFatura_Clicked(object sender, EventArgs e)
		{
			if (General.SepetList[0].CariId == 0) { await DisplayAlert("Dikkat", "Lütfen cari hesap seçiniz", "Tamam"); return; }
			if (await DisplayAlert("Dikkat", "Tüm Sepeti Faturalandırmak İstiyormusunuz?", "Evet", "Hayır"))
			{
				LoadingPopupPage loading = new LoadingPopupPage();
				await Navigation.PushPopupAsync(loading);
				SepetDB sdb = new SepetDB();
				ApiRetval result = await sdb.Invoice(General.PDA + "|" + General.KUL.Id);

				await Navigation.PopPopupAsync();
				if (!result.sonuc)
				{
					await DisplayAlert("Hata", result.mesaj, "Tamam");
					return;
				}
				// A successful call whose message is not the fixed success text is still shown as
				// a warning, and the list reloads either way.
				if (result.mesaj != "Kayıt Eklendi")
				{
					await DisplayAlert("Uyarı", result.mesaj, "Tamam");
				}

				LoadData();
			}
		}

		private async void btnSiparis_Clicked(object sender, EventArgs e)
		{
			if (General.SepetList[0].CariId == 0) { await DisplayAlert("Dikkat", "Lütfen cari hesap seçiniz", "Tamam"); return; }

			if (await DisplayAlert("Dikkat", "Tüm Sepeti Onaylamak İstiyormusunuz?", "Evet", "Hayır"))
			{
				LoadingPopupPage loading = new LoadingPopupPage();
				await Navigation.PushPopupAsync(loading);
				SepetDB sdb = new SepetDB();
				ApiRetval result = await sdb.Order(General.PDA + "|" + General.KUL.Id);

				await Navigation.PopPopupAsync();
				if (!result.sonuc)
				{
					await DisplayAlert("Hata", result.mesaj, "Tamam");
					return;
				}
				LoadData();
			}
		}

		/// <summary>
		/// Clearing sends only the device id and needs no account.
		/// </summary>
		private async void btnTemizle_Clicked(object sender, EventArgs e)
		{
			if (await DisplayAlert("Dikkat", "Tüm Sepeti Silmek İstiyormusunuz?", "Evet", "Hayır"))
			{
				LoadingPopupPage loading = new LoadingPopupPage();
				await Navigation.PushPopupAsync(loading);
				SepetDB sdb = new SepetDB();
				ApiRetval result = await sdb.Clean(General.PDA);

				await Navigation.PopPopupAsync();
				if (!result.sonuc)
				{
					await DisplayAlert("Hata", result.mesaj, "Tamam");
					return;
				}

				LoadData();
			}
		}

		/// <summary>
		/// Shows InventoryListPage through MainPage.NavigateTo; if that throws, the exception text
		/// is shown in an alert.
		/// </summary>
		private void btnDevam_Clicked(object sender, EventArgs e)
		{
			try
			{
				((MainPage)Application.Current.MainPage).NavigateTo(typeof(InventoryListPage), "Ürün Gezgini");
			}
			catch (System.Exception ex)
			{
				DisplayAlert("Hata", ex.ToString(), "Tamam");
			}
		}

		private async void LoadData()
		{
			// Other handlers read SepetList[0]. They are reachable only while the list and totals
			// are visible, which happens only when this list is non-empty; while the server is
			// asked, the list keeps the lines shown.
			SepetDB sdb = new SepetDB();
			// Lines are fetched by device id only.
			IEnumerable<Sepet> sepetler = await sdb.Bring(General.PDA);
			General.SepetList = new List<Sepet>();

			General.SepetList.Clear();
			foreach (Sepet spt in sepetler)
			{
				General.SepetList.Add(spt);
			}

			if (General.SepetList.Count == 0)
			{
				sl_Liste.IsVisible = false;
				sl_Cari.IsVisible = false;
				sl_Tutar.IsVisible = false;
				sl_UrunYok.IsVisible = true;
			}
			else
			{
				double ara = 0;
				double tutar = 0;
				double kdv = 0;
				double ısk_tutar = 0;
				double kur_ = 1;

				try
				{
					for (int i = 0; i < General.SepetList.Count; i++)
					{
						Sepet sptx = General.SepetList[i];
						// An exchange rate is looked up only while the cart has no customer;
						// otherwise kur_ stays 1. An item with no matching currency takes 1.
						if (General.SepetList[0].CariId == 0)
						{
							List<Doviz> dvz = new List<Doviz>(General.DovizList.Where(grp => grp.Id == sptx.StokId.SFiyatKurId));
							kur_ = dvz.Count > 0 ? dvz[0].Kur : 1;
						}

						// Fiyat is treated as tax-inclusive. With Fiyat 118, KdvSatis 18, Iskonto
						// 10, Miktar 2 and rate 1, fiyat_ is 100. The discount sum gains 20 and
						// ara gains 200. After the discount the price is 90, so kdv gains 32.4 and
						// tutar gains 212.4.
						double fiyat_ = (sptx.Fiyat / (1 + sptx.StokId.KdvSatis / 100));
						// IskontoY holds the discount as a fraction, so 10 becomes 0.1.
						sptx.IskontoY = sptx.Iskonto / 100d;
						ısk_tutar += (fiyat_ * kur_ * sptx.Iskonto * sptx.Miktar) / 100;
						ara += (fiyat_ * kur_ * sptx.Miktar);

						fiyat_ = (fiyat_ - ((fiyat_ * sptx.Iskonto) / 100)); //indirim

						kdv += ((fiyat_ * kur_) * ((sptx.StokId.KdvSatis) / 100)) * sptx.Miktar;
						tutar += ((fiyat_ * kur_) * (1 + (sptx.StokId.KdvSatis) / 100)) * sptx.Miktar;
						// The line total is discounted net price × rate × (1 + tax) × quantity.
						// For example, 90 × 1 × 1.18 × 2 = 212.4. Each line's total is added to
						// the same sum as tutar above, so lblTutar equals the sum of the rows shown.
						sptx.IskTutar = ((fiyat_ * kur_) * (1 + (sptx.StokId.KdvSatis) / 100)) * sptx.Miktar;
						// FiyatG is the entered price times the rate, with neither tax nor
						// discount removed.
						sptx.FiyatG = sptx.Fiyat * kur_;
					}
				}
				catch (System.Exception ex)
				{
					// Any failure in the loop hides the list and shows the empty-cart section,
					// while SepetList keeps the fetched lines.
					await DisplayAlert("Hata", ex.Message, "Tamam");
					sl_Liste.IsVisible = false;
					sl_Cari.IsVisible = false;
					sl_Tutar.IsVisible = false;
					sl_UrunYok.IsVisible = true;
					return;
				}

				try
				{
					// The "C" format uses the current culture's currency symbol and rounding.
					lblAra.Text = ara.ToString("C");
					lblIsk.Text = ısk_tutar.ToString("C");
					lblKdv.Text = kdv.ToString("C");
					lblTutar.Text = tutar.ToString("C");

					sl_Tutar.IsVisible = true;
					sl_Liste.IsVisible = true;
					sl_Cari.IsVisible = true;
					sl_UrunYok.IsVisible = false;
					txtCariHesap.Text = "";
					// The account is shown as "Id || name" only when the first line carries a
					// nonzero account id.
					if (General.SepetList[0].CariId != 0)
					{
						txtCariHesap.Text = General.SepetList[0].CariId.ToString() + " || " + General.SepetList[0].CariAdi;
					}
					// The list binds to the shared SepetList, so its rows show the IskTutar and
					// FiyatG values just set.
					lstStoklar.BindingContext = General.SepetList;
				}
				catch (System.Exception ex)
				{
					await DisplayAlert("Hata", ex.Message, "Tamam");
					return;
				}
			}
		}
		/// <summary>
		/// The account is picked in a popup and read back when that popup disappears.
		/// </summary>
		public async void btnCari_Clicked(object sender, EventArgs e)
		{
			var page = new CustomerHelpPage();
			page.Disappearing += CariSecGetir;
			await Navigation.PushPopupAsync(page);
		}
		public async void CariSecGetir(object sender, EventArgs e)
		{
			var helpPage = (CustomerHelpPage)sender;
			// An empty Adi on donCari means no account was chosen, so the field is cleared.
			if (!string.IsNullOrEmpty(helpPage.donCari.Adi))
			{
				txtCariHesap.Text = helpPage.donCari.Id.ToString() + "||" + helpPage.donCari.Adi;
				// Sends the device id, the chosen account id and the user id.
				string Params = General.PDA + "|" + helpPage.donCari.Id + "|" + General.KUL.Id;
				SepetDB sdb = new SepetDB();
				ApiRetval sonuc = await sdb.Customer(Params);
				// On failure the field is cleared. On success LoadData reloads, so the lines and
				// the header show the account stored on the server.
				if (!sonuc.sonuc)
				{
					txtCariHesap.Text = "";
				}
				else
				{
					LoadData();
				}
			}
			else { txtCariHesap.Text = ""; }
		}
	}
}
