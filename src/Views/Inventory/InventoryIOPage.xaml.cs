/*
 * Edits one stock record. The page builds the form, fills the unit, group and currency pickers
 * from StokDB and General.DovizList, loads an existing record when one is asked for, and saves the
 * entered values back through StokDB. The constructors go through FormInit, which fills the
 * pickers before LoadData selects values in them. The four group pickers form a cascade over the
 * shared gruplar list, where each level's selection refills the level below. txtId holds the
 * record Id as text: 0 means unsaved, and a successful first save replaces it with the new Id.
 */
using ObsaLor.Models;
using ObsaLor.Services;
using ObsaLor.Views.Loading;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObsaLor.Views.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryIOPage : ContentPage
    {
        /// <summary>
        /// Every group row returned by StokDB.Gruplar(0). The picker handlers look rows up by name
        /// (a_adi) and link levels by matching a_id against a_gid, a_gid1 and a_gid2.
        /// </summary>
        List<Gruplar> gruplar = new List<Gruplar>();
        /// <summary>
        /// Opens an empty form for a new record; Id 0 skips loading.
        /// </summary>
        public InventoryIOPage()
        {
            InitializeComponent();
            FormInit(0);
        }
        /// <summary>
        /// Opens the form and loads the record with this Id; an Id of 0 behaves like the
        /// parameterless constructor.
        /// </summary>
        public InventoryIOPage(int Id)
        {
            InitializeComponent();
            FormInit(Id);
        }
        /// <summary>
        /// Opens the store popup for the current record. Nothing happens while txtId is 0, before
        /// the record has been saved, since there is no Id to pass.
        /// </summary>
        public async void btnDepo_Clicked(object sender, EventArgs e)
        {
            if (Convert.ToInt32(txtId.Text) == 0)
            {
                return;
            }
            var p = new InventoryStorePage(Convert.ToInt32(txtId.Text));
            await Navigation.PushPopupAsync(p);
        }
        async void FormInit(int Id)
        {
            #region Arayüz oluşturma
            // Id 0 marks an unsaved record. The quantity labels start at zero formatted with N2 so
            // Save can parse them even when no record is loaded.
            txtId.Text = "0";
            lblGiren.Text = 0.ToString("N2");
            lblCikan.Text = 0.ToString("N2");
            lblKalan.Text = 0.ToString("N2");
            // The loading popup stays up while units and groups are fetched and is popped at the
            // end of this method.
            LoadingPopupPage p = new LoadingPopupPage();
            await Navigation.PushPopupAsync(p);
            StokDB manager = new StokDB();
            List<Birimler> birimler = await manager.Birimler();
            for(int i = 0; i < birimler.Count; i++)
            {
                pckBirim.Items.Add(birimler[i].a_adi);
            }
            gruplar = await manager.Gruplar(0);
            // Only top-level groups (a_gid 0) go into the first picker, sorted by name. The deeper
            // levels are filled only by the selection handlers.
            List<Gruplar> grupsorgu = gruplar.Where(grp => grp.a_gid == 0).OrderBy(grp => grp.a_adi).ToList();
            for (int i = 0; i < grupsorgu.Count; i++)
            {
                pckGrup1.Items.Add(grupsorgu[i].a_adi);
            }
            // Both currency pickers list codes in General.DovizList order, and Save and LoadData
            // map between code and Id with that same list.
            for (int i = 0; i < General.DovizList.Count; i++)
            {
                pckAFKurId.Items.Add(General.DovizList[i].Kod);
            }
            for (int i = 0; i < General.DovizList.Count; i++)
            {
                pckSFKurId.Items.Add(General.DovizList[i].Kod);
            }
            #endregion
            // Runs after the pickers are filled, so LoadData's SelectedItem assignments have items
            // to match.
            if (Id != 0)
            {
                LoadData(Id);
            }
            // These handlers move focus through the entry fields and put 0 into empty price and
            // rate fields.
            txtKod.Completed += TxtKod_Completed;
            txtBarkod.Completed += TxtBarkod_Completed;
            txtFytSat.Completed += TxtFytSat_Completed;
            txtFytAl.Completed += TxtFytAl_Completed;
            txtKdvSat.Completed += TxtKdvSat_Completed;
            txtKdvAl.Completed += TxtKdvAl_Completed;
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Last field in the chain: an empty value becomes 0, with no further focus move.
        /// </summary>
        private void TxtKdvAl_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtKdvAl.Text))
            {
                txtKdvAl.Text = "0";
            }
        }

        private void TxtKdvSat_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtKdvSat.Text))
            {
                txtKdvSat.Text = "0";
            }
            txtKdvAl.Focus();
        }

        private void TxtFytAl_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtFytAl.Text))
            {
                txtFytAl.Text = "0";
            }
            txtKdvSat.Focus();
        }

        /// <summary>
        /// Focus order on Completed is Kod to Adi, then Barkod to FytSat, FytAl, KdvSat and KdvAl.
        /// Each price or rate field is set to 0 first when it is empty.
        /// </summary>
        private void TxtFytSat_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtFytSat.Text))
            {
                txtFytSat.Text = "0";
            }
            txtFytAl.Focus();
        }

        private void TxtBarkod_Completed(object sender, EventArgs e)
        {
            txtFytSat.Focus();
        }

        private void TxtKod_Completed(object sender, EventArgs e)
        {
            txtAdi.Focus();
        }

        public void pckGrup1_SelectedIndexChange(object sender, EventArgs e)
        {
            // Level 2 is cleared first so a changed level-1 choice never leaves children of the
            // old choice.
            pckGrup2.Items.Clear();
           
            var grupsec = (Picker)sender;
            // With no items there is no SelectedItem to read, so nothing further is done.
            if (grupsec.Items.Count == 0)
            {
                return;
            }
            var grup1 = grupsec.SelectedItem.ToString();
            // Resolves the chosen name to a row. Ordering by a_gid puts a top-level row (a_gid 0)
            // first when the name also appears deeper, and grup[0] is that row. For example, if id
            // 5 is named A at level 1, the rows listed next are those with a_gid 5 and a_gid1 0.
            List<Gruplar> grup = gruplar.Where(grp => grp.a_adi == grup1).OrderBy(grp => grp.a_gid).ToList();
            List<Gruplar> grupsorgu = gruplar.Where(grp => grp.a_gid == grup[0].a_id && grp.a_gid1 == 0).OrderBy(grp => grp.a_adi).ToList();
            for (int i = 0; i < grupsorgu.Count; i++)
            {
                pckGrup2.Items.Add(grupsorgu[i].a_adi);
            }
        }
        public void pckGrup2_SelectedIndexChange(object sender, EventArgs e)
        {
            // Level 3 lists rows under both chosen ancestors that have a_gid2 0. The names in
            // pickers 1 and 2 are resolved to ids by taking the first row after sorting.
            pckGrup3.Items.Clear();
            var grupsec = (Picker)sender;
            if (grupsec.Items.Count == 0)
            {
                return;
            }
            var grupsorgu = pckGrup1.SelectedItem.ToString();
            var grupsorgu1 = grupsec.SelectedItem.ToString();
            List<Gruplar> grup = gruplar.Where(grp => grp.a_adi == grupsorgu).OrderBy(grp => grp.a_gid).ToList();
            List<Gruplar> grup1 = gruplar.Where(grp => grp.a_adi == grupsorgu1).OrderBy(grp => grp.a_gid1).ToList();
            List<Gruplar> grupfnl = gruplar.Where(grp => grp.a_gid == grup[0].a_id && grp.a_gid1 == grup1[0].a_id && grp.a_gid2 == 0).OrderBy(grp => grp.a_adi).ToList();
            for (int i = 0; i < grupfnl.Count; i++)
            {
                pckGrup3.Items.Add(grupfnl[i].a_adi);
            }
        }
        public void pckGrup3_SelectedIndexChange(object sender, EventArgs e)
        {
            // Level 4 lists the rows whose a_gid, a_gid1 and a_gid2 match the ids resolved from
            // the three chosen names.
            pckGrup4.Items.Clear();
            var grupsec = (Picker)sender;
            if (grupsec.Items.Count == 0)
            {
                return;
            }
            var grupsorgu = pckGrup1.SelectedItem.ToString();
            var grupsorgu1 = pckGrup2.SelectedItem.ToString();
            var grupsorgu2 = grupsec.SelectedItem.ToString();

            List<Gruplar> grup = gruplar.Where(grp => grp.a_adi == grupsorgu).OrderBy(grp => grp.a_gid).ToList();
            List<Gruplar> grup1 = gruplar.Where(grp => grp.a_adi == grupsorgu1).OrderBy(grp => grp.a_gid1).ToList();
            List<Gruplar> grup2 = gruplar.Where(grp => grp.a_adi == grupsorgu2).OrderBy(grp => grp.a_gid).ToList();
            List<Gruplar> grupfnl = gruplar.Where(grp => grp.a_gid == grup[0].a_id && grp.a_gid1 == grup1[0].a_id && grp.a_gid2 == grup2[0].a_id).OrderBy(grp => grp.a_adi).ToList();
            for (int i = 0; i < grupfnl.Count; i++)
            {
                pckGrup4.Items.Add(grupfnl[i].a_adi);
            }
        }
        async void LoadData(int Id)
        {
            StokDB manager = new StokDB();
            var stk = await manager.Bring(Id);
            // A record counts as missing when its name comes back empty. The form then keeps its
            // defaults and Id 0.
            if (string.IsNullOrEmpty(stk.Adi))
            {
                await DisplayAlert("Hata", "İstenilen kayıt bulunamadı", "Tamam");
                return;
            }
            txtId.Text = stk.Id.ToString();
            txtAdi.Text = stk.Adi;
            txtKod.Text = stk.Kod;
            txtBarkod.Text = stk.Barkod;
            // Prices, rates and quantities show at least two decimals and every further one, so
            // saving reads back the whole value.
            txtFytAl.Text = stk.FytAlis.ToString("#,0.00##########");
            txtFytSat.Text = stk.FytSatis.ToString("#,0.00##########");
            txtKdvAl.Text = stk.KdvAlis.ToString("#,0.00##########");
            txtKdvSat.Text = stk.KdvSatis.ToString("#,0.00##########");
            // Quantities are display-only here. Save reads them back from these labels. For
            // example, 1234.5 is shown as "1,234.50" and 2.125 as "2.125" under an en-US culture
            // and parsed back with the same current culture.
            lblCikan.Text = stk.MiktarC.ToString("#,0.00##########");
            lblGiren.Text = stk.MiktarG.ToString("#,0.00##########");
            lblKalan.Text = stk.MiktarK.ToString("#,0.00##########");

            pckTur.SelectedItem = stk.Tur;
            pckBirim.SelectedItem = stk.Birim;
            // pckGrup2 to pckGrup4 get their items only from the handler of the level above, so
            // these assignments run in level order.
            pckGrup1.SelectedItem = stk.Grup1;
            pckGrup2.SelectedItem = stk.Grup2;
            pckGrup3.SelectedItem = stk.Grup3;
            pckGrup4.SelectedItem = stk.Grup4;
            // Maps the stored currency Id back to its code for display. The first match in
            // General.DovizList is used; an Id with no match (0 when none was chosen) leaves the
            // picker empty.
            List<Doviz> dvz = General.DovizList.Where(grp =>grp.Id== stk.AFiyatKurId).ToList();
            if (dvz.Count > 0) pckAFKurId.SelectedItem = dvz[0].Kod;
            dvz = General.DovizList.Where(grp => grp.Id == stk.SFiyatKurId).ToList();
            if (dvz.Count > 0) pckSFKurId.SelectedItem = dvz[0].Kod;
        }

        /// <summary>
        /// Validates the form, builds a Stok from it and saves it. Kod, Adi, unit and type are
        /// required. Other fields fall back to 0, a currency Id of 0 or an empty group name.
        /// </summary>
        async void btnKaydet_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtKod.Text))
            {
                await DisplayAlert("Hata", "Stok Kodu Boş Olamaz", "Tamam");
                return;
            }
            if (string.IsNullOrEmpty(txtAdi.Text))
            {
                await DisplayAlert("Hata", "Stok Adı Boş Olamaz", "Tamam");
                return;
            }
            if (pckBirim.SelectedIndex == -1)
            {
                await DisplayAlert("Hata", "Stok Birimi Boş Olamaz", "Tamam");
                return;
            }
            if (pckTur.SelectedIndex == -1)
            {
                await DisplayAlert("Hata", "Stok Türü Boş Olamaz", "Tamam");
                return;
            }
            string Tur = "";
            string birim = "";
            if (pckTur.SelectedIndex == -1)
            {
                await DisplayAlert("Hata", "Stok Tür Boş Olamaz", "Tamam");
                return;
            }
            Tur = pckTur.SelectedItem.ToString();
            if (pckBirim.SelectedIndex == -1)
            {
                await DisplayAlert("Hata", "Stok Birim Boş Olamaz", "Tamam");
                return;
            }
            birim = pckBirim.SelectedItem.ToString();

            if (string.IsNullOrEmpty(txtFytAl.Text))
            {
                txtFytAl.Text = "0";
            }
            if (string.IsNullOrEmpty(txtFytSat.Text))
            {
                txtFytSat.Text = "0";
            }
            if (string.IsNullOrEmpty(txtKdvAl.Text))
            {
                txtKdvAl.Text = "0";
            }
            if (string.IsNullOrEmpty(txtKdvSat.Text))
            {
                txtKdvSat.Text = "0";
            }
            int AFKurId = 0;
            int SFKurId = 0;
            // A selected code maps to the Id of the first DovizList entry with that code. With no
            // selection, 0 is sent.
            if (pckAFKurId.SelectedIndex != -1)
            {
                List<Doviz> dvz = General.DovizList.Where(grp => grp.Kod == pckAFKurId.SelectedItem.ToString()).ToList();
                AFKurId = dvz[0].Id;
            }
            if (pckSFKurId.SelectedIndex != -1)
            {
                List<Doviz> dvz = General.DovizList.Where(grp => grp.Kod == pckSFKurId.SelectedItem.ToString()).ToList();
                SFKurId = dvz[0].Id;
            }
            // From here, every exit path pops this popup before showing a message or returning.
            LoadingPopupPage p = new LoadingPopupPage();
            await Navigation.PushPopupAsync(p);
            // Group levels with no selection are saved as empty strings.
            string grp1 = "", grp2 = "", grp3 = "", grp4 = "";
            if (pckGrup1.SelectedIndex == -1)
            {
                grp1 = "";
            }
            else
            {
                grp1 = pckGrup1.SelectedItem.ToString();
            }
            if (pckGrup2.SelectedIndex == -1)
            {
                grp2 = "";
            }
            else
            {
                grp2 = pckGrup2.SelectedItem.ToString();
            }
            if (pckGrup3.SelectedIndex == -1)
            {
                grp3 = "";
            }
            else
            {
                grp3 = pckGrup3.SelectedItem.ToString();
            }
            if (pckGrup4.SelectedIndex == -1)
            {
                grp4 = "";
            }
            else
            {
                grp4 = pckGrup4.SelectedItem.ToString();
            }
            //DEĞİŞTİRİLEBİLECEK OPSİONLAR EKLENME/GÜNCELLEME
            Models.Stok stk = new Models.Stok();
            // These conversions parse with the current culture. Text not in its number format,
            // such as letters typed into a price, throws, and the exception message is shown.
            try
            {

                stk.Id = Convert.ToInt32(txtId.Text);
                stk.Adi = txtAdi.Text;
                stk.Kod = txtKod.Text;
                stk.Barkod = txtBarkod.Text;
                stk.Birim = birim;
                stk.FytAlis = Convert.ToDouble(txtFytAl.Text);
                stk.FytSatis = Convert.ToDouble(txtFytSat.Text);
                stk.Grup1 = grp1;
                stk.Grup2 = grp2;
                stk.Grup3 = grp3;
                stk.Grup4 = grp4;
                stk.KdvAlis = Convert.ToDouble(txtKdvAl.Text);
                stk.KdvSatis = Convert.ToDouble(txtKdvSat.Text);
                stk.MiktarC = Convert.ToDouble(lblCikan.Text);
                stk.MiktarG = Convert.ToDouble(lblGiren.Text);
                stk.MiktarK = Convert.ToDouble(lblKalan.Text);
                stk.Tur = Tur;
                stk.KDVDahilHaric = "H";
                stk.AFiyatKurId = AFKurId;
                stk.SFiyatKurId = SFKurId;
            }
            catch (Exception ex)
            {
                await Navigation.PopPopupAsync();
                await DisplayAlert("Bilgi", ex.Message, "Tamam");
                return;
            }
            ApiRetval result;
            // Any exception from StokDB.Save is reported with a generic message instead of its
            // details.
            try
            {
                StokDB manager = new StokDB();
                result = await manager.Save(stk);
            }
            catch (Exception)
            {
                await Navigation.PopPopupAsync();
                await DisplayAlert("Bilgi", "Teknik Destek Ekibinizle Görüşünüz", "Tamam");
                return;
            }
            await Navigation.PopPopupAsync();
            // A successful first save stores the returned deger as the Id. After that the store
            // button opens, and later saves send that Id. Saving an existing record shows nothing
            // more.
            if (result.sonuc == true)
            {
                if (Convert.ToInt32(txtId.Text) == 0)
                {
                    txtId.Text = result.deger.ToString();
                    return;
                }
            }
            else
            {
                // A rejected save shows the message returned by StokDB.Save.
                await DisplayAlert("Hata", result.mesaj, "Tamam");
            }
        }

    }
}
