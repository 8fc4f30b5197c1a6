/*
 * Edits one CekSenetKart record on a form. When the page is built with a nonzero id, the record is
 * loaded from CekSenetDB behind a loading popup; otherwise the form starts with id 0. Saving
 * checks the required fields, builds a new CekSenetKart from the entries and passes it to
 * CekSenetDB.Save, then writes the returned id back into txtId so later saves update the same
 * record. The account is chosen in a CustomerHelpPage popup, and the entries' Completed events
 * move focus from field to field.
 */
using System;
using System.Threading.Tasks;
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Customer;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Check
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckIOPage : ContentPage
	{
		/// <summary>
		/// Only builds the UI: FormInit is not called, so txtId is not reset and the Completed
		/// focus chain is not wired.
		/// </summary>
		public CheckIOPage()
		{
			InitializeComponent();
		}

		public CheckIOPage(int Idd)
		{
			InitializeComponent();
			// FormInit is async void, so the constructor returns before loading finishes.
			FormInit(Idd);
		}

		private async Task LoadData(int Id)
		{
			CekSenetDB db = new CekSenetDB();
			CekSenetKart kart = await db.Bring(Id);
			// An empty serial number is taken to mean the record was not found, and txtId stays
			// "0".
			if (string.IsNullOrEmpty(kart.a_serino))
			{
				await DisplayAlert("Hata", "İstenilen kayıt bulunamadı", "Tamam");
				return;
			}
			txtId.Text = kart.a_id.ToString();
			txtSeriNo.Text = kart.a_serino;
			txtTutar.Text = kart.a_tutar.ToString();
			txtBanka.Text = kart.a_banka;
			txtBankaSube.Text = kart.a_sube;
			txtBankaNo.Text = kart.a_hesap;
			txtIban.Text = kart.a_iban;
			// Uses the same "id||name" format that btnKaydet_Clicked splits.
			txtCariHesap.Text = kart.a_cid.ToString() + "||" + kart.a_cariAdi;
			txtVTarih.Date = kart.a_vadetar;
		}

		private async void FormInit(int Id)
		{
			LoadingPopupPage loading = new LoadingPopupPage();
			await Navigation.PushPopupAsync(loading, true);
			// Set before loading so that a new record, or one that was not found, saves with a_id
			// 0.
			txtId.Text = "0";
			if (Id != 0)
			{
				await LoadData(Id);
			}
			await Navigation.PopPopupAsync(true);
			// The handlers are attached only after the popup closes, so the focus chain starts
			// once loading is done.
			txtTutar.Completed += TxtTutar_Completed;
			txtBanka.Completed += TxtBanka_Completed;
			txtBankaSube.Completed += TxtBankaSube_Completed;
			txtBankaNo.Completed += TxtBankaNo_Completed;
			txtIban.Completed += TxtIban_Completed;
		}

		private void TxtTutar_Completed(object sender, EventArgs e)
		{
			txtBanka.Focus();
		}

		private void TxtBanka_Completed(object sender, EventArgs e)
		{
			txtBankaSube.Focus();
		}

		private void TxtBankaSube_Completed(object sender, EventArgs e)
		{
			txtBankaNo.Focus();
		}

		private void TxtBankaNo_Completed(object sender, EventArgs e)
		{
			txtIban.Focus();
		}

		private void TxtIban_Completed(object sender, EventArgs e)
		{
			// Pressing enter in the IBAN field saves, going through the same validation.
			btnKaydet_Clicked(sender, e);
		}

		public async void btnKaydet_Clicked(object sender, EventArgs e)
		{
			int cari = 0;
			string cariAdi = "";
			if (string.IsNullOrEmpty(txtSeriNo.Text))
			{
				await DisplayAlert("Hata", "Seri No Boş Olamaz", "Tamam");
				return;
			}
			if (string.IsNullOrEmpty(txtBanka.Text))
			{
				await DisplayAlert("Hata", "Banka Bilgisi Boş Olamaz", "Tamam");
				return;
			}
			double tutar;
			if (!double.TryParse(txtTutar.Text, out tutar) || tutar == 0d)
			{
				await DisplayAlert("Hata", "Tutar Bilgisi Giriniz", "Tamam");
				return;
			}
			if (string.IsNullOrEmpty(txtCariHesap.Text))
			{
				await DisplayAlert("Hata", "Cari Hesap Boş Olamaz", "Tamam");
				return;
			}
			// txtCariHesap holds "id||name", written by LoadData and CariSecGetir; the first part
			// must parse as an int, so these three places must keep the same format.
			string[] parts = txtCariHesap.Text.Split(new string[] { "||" }, StringSplitOptions.None);
			cari = Convert.ToInt32(parts[0]);
			cariAdi = parts[1];
			LoadingPopupPage loading = new LoadingPopupPage();
			await Navigation.PushPopupAsync(loading, true);
			CekSenetKart kart = new CekSenetKart()
			{
				a_id = Convert.ToInt32(txtId.Text),
				a_vadetar = txtVTarih.Date,
				a_serino = txtSeriNo.Text,
				a_banka = txtBanka.Text,
				a_hesap = txtBankaNo.Text,
				a_iban = txtIban.Text,
				a_sube = txtBankaSube.Text,
				a_cid = cari,
				a_bankaid = 0,
				a_did = 0,
				a_dkur = 1d,
				a_dtut = Convert.ToDouble(txtTutar.Text),
				a_tutar = Convert.ToDouble(txtTutar.Text)
			};
			CekSenetDB db = new CekSenetDB();
			ApiRetval result = await db.Save(kart);
			await Navigation.PopPopupAsync(true);
			// On success, deger becomes the id, so a record first saved with id 0 is updated on
			// the next save.
			if (result.sonuc)
			{
				if (Convert.ToInt32(txtId.Text) == 0)
				{
					txtId.Text = result.deger.ToString();
					return;
				}
				txtId.Text = result.deger.ToString();
			}
			else
			{
				await DisplayAlert("Hata", result.mesaj, "Tamam");
			}
		}

		public async void btnCari_Clicked(object sender, EventArgs e)
		{
			CustomerHelpPage helpPage = new CustomerHelpPage();
			// Disappearing fires whenever the popup closes, whether or not a customer was picked.
			helpPage.Disappearing += CariSecGetir;
			await Navigation.PushPopupAsync(helpPage, true);
		}

		public void CariSecGetir(object sender, EventArgs e)
		{
			CustomerHelpPage helpPage = (CustomerHelpPage)sender;
			// An empty name means nothing was selected, so the account field is cleared.
			if (!string.IsNullOrEmpty(helpPage.donCari.Adi))
			{
				txtCariHesap.Text = helpPage.donCari.Id.ToString() + "||" + helpPage.donCari.Adi;
				txtTutar.Focus();
				return;
			}
			txtCariHesap.Text = "";
		}
	}
}
