/*
 * Shows a stock item in a popup, either to add it to the basket or to edit an existing basket
 * line. The int constructor loads the item with StokDB in FormInit and fills the first layout.
 * btnSec then saves a one-unit Sepet through SepetDB, adds it to General.SepetList and shows a
 * confirmation popup. The Sepet constructor shows the second layout, and each Completed moves
 * focus from price to discount to quantity. Quantity's Completed runs btnSec2, which writes the
 * edited values into the same Sepet and saves it. Both save paths close the popup only when the
 * result reports success, and otherwise show its message.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryListIOPage : PopupPage
    {
        public InventoryListIOPage(int Idd)
        {
            InitializeComponent();
            // FormInit is async void and is not awaited, so the constructor returns before the
            // item has loaded.
            FormInit(Idd);
        }

        /// <summary>
        /// Holds an empty Stok until FormInit's load completes; btnSec builds its basket line from
        /// it.
        /// </summary>
        Stok stk = new Stok();
        /// <summary>
        /// The basket line being edited; btnSec2 changes and saves this same instance.
        /// </summary>
        Sepet gelenSepet = new Sepet();
        public InventoryListIOPage(Sepet sepet)
        {
            InitializeComponent();
            spt1Layout.IsVisible = false;
            spt2Layout.IsVisible = true;

            gelenSepet = sepet;
            txtKod2.Text = sepet.StokId.Kod;
            txtAdi2.Text = sepet.StokId.Adi;
            txtFiyat2.Text = sepet.Fiyat.ToString();
            txtMiktar2.Text = sepet.StokId.MiktarK.ToString("N2") + " " + sepet.StokId.Birim;
            txtIskonto.Text = sepet.Iskonto.ToString();
            txtSMiktar.Text = sepet.Miktar.ToString();
            txtFiyat2.Completed += TxtFiyat2_Completed;
            txtIskonto.Completed += TxtIskonto_Completed;
            txtSMiktar.Completed += TxtSMiktar_Completed;
        }

        private void TxtSMiktar_Completed(object sender, EventArgs e)
        {
            // Text that is not a number is left for the save to report.
            if (double.TryParse(txtSMiktar.Text, out double miktar) && miktar < 0)
            {
                // Only negative numbers are reset; the save runs next in either case.
                txtSMiktar.Text = "0";
            }
            btnSec2_Clicked(sender, e);
        }

        private void TxtIskonto_Completed(object sender, EventArgs e)
        {
            if (double.TryParse(txtIskonto.Text, out double iskonto) && iskonto < 0)
            {
                txtIskonto.Text = "0";
            }
            // When the parse fails, iskonto is 0, so only a parsed value above 100 is reset here.
            if (iskonto > 100)
            {
                txtIskonto.Text = "0";
            }
            txtSMiktar.Focus();
        }

        private void TxtFiyat2_Completed(object sender, EventArgs e)
        {
            if (double.TryParse(txtFiyat2.Text, out double fiyat) && fiyat < 0)
            {
                txtFiyat2.Text = "0";
            }
            txtIskonto.Focus();
        }

        private async void FormInit(int Id)
        {
            StokDB stokDB = new StokDB();
            stk = await stokDB.Bring(Id);
            txtKod.Text = stk.Kod;
            txtAdi.Text = stk.Adi;
            double Tutar = 0;
            // With "D" the sale price is used as is; otherwise the VAT percent is added, e.g. 100
            // with KdvSatis 18 gives 100 + 100 × 18 / 100 = 118.
            if (stk.KDVDahilHaric == "D")
            {
                Tutar = stk.FytSatis;
            }
            else
            {
                Tutar = stk.FytSatis + (stk.FytSatis) * stk.KdvSatis / 100;
            }
            // No currency code is shown if none in General.DovizList matches SFiyatKurId.
            List<Doviz> selList = new List<Doviz>(General.DovizList.Where(grp => grp.Id == stk.SFiyatKurId));
            txtFiyat.Text = Tutar.ToString("N2") + " " + selList.FirstOrDefault()?.Kod;
            txtMiktar.Text = stk.MiktarK.ToString("N2") + " " + stk.Birim;
            // The factory builds a new MemoryStream over stk.Resim each time the image asks for a
            // stream.
            XImage.Source = ImageSource.FromStream(() =>
            {
                var stream = new System.IO.MemoryStream(stk.Resim);
                stream.Position = 0;
                return stream;
            });
        }
        private async void btnSec_Clicked(object sender, EventArgs e)
        {
            // When the button reads "Haber Ver", it only closes the popup and saves nothing.
            if (btnSec.Text == "Haber Ver")
            {
                await Navigation.PopPopupAsync();
                return;
            }

            Sepet spt = new Sepet();
            spt.Sira = 0;
            spt.Pda = General.PDA;
            spt.StokId = stk;
            spt.Miktar = 1;
            spt.CariId = 0;
            spt.Iskonto = 0;
            double Tutar = 0;
            if (stk.KDVDahilHaric == "D")
            {
                Tutar = stk.FytSatis;
            }
            else
            {
                Tutar = stk.FytSatis + (stk.FytSatis) * stk.KdvSatis / 100;
            }
            // The new line always has quantity 1, so its total equals the unit price.
            spt.Tutar = 1 * Tutar;
            spt.Fiyat = Tutar;

            SepetDB dB = new SepetDB();
            ApiRetval retVal = await dB.Save(spt);
            if (retVal.sonuc)
            {
                // The save result's deger becomes the line's Sira before the line joins the shared
                // basket list.
                spt.Sira = Convert.ToInt32(retVal.deger.ToString());
                General.SepetList.Add(spt);
                await Navigation.PopPopupAsync();
                var mesaj = spt.StokId.Kod + "|" + spt.StokId.Adi + "| 1 " + spt.StokId.Birim + " * " + spt.Tutar.ToString("N2") + "| Sepetinize Eklendi.";
                LoadingOrderPage lpage = new LoadingOrderPage(mesaj);
                await Navigation.PushPopupAsync(lpage);
            }
            else
            {
                await DisplayAlert("Hata", retVal.mesaj, "Tamam");
            }
        }

        private async void btnSec2_Clicked(object sender, EventArgs e)
        {
            try { 
                gelenSepet.Miktar = Convert.ToDouble(txtSMiktar.Text);
                gelenSepet.Fiyat = Convert.ToDouble(txtFiyat2.Text);
                // Tutar is quantity times price; Iskonto is stored separately and is not applied
                // to it.
                gelenSepet.Tutar = Convert.ToDouble(txtSMiktar.Text) * Convert.ToDouble(txtFiyat2.Text);
                gelenSepet.Iskonto = Convert.ToDouble(txtIskonto.Text);

                SepetDB dB = new SepetDB();
                ApiRetval retVal = await dB.Save(gelenSepet);
                if (retVal.sonuc)
                {
                    await Navigation.PopPopupAsync(); 
                }
                else
                {
                    await DisplayAlert("Hata", retVal.mesaj, "Tamam");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Hata", ex.Message, "Tamam");
            }
        }
    }
}
