/*
 * Plain data holder for one row, with no logic. The using directive is needed only for its
 * DateTime properties.
 */
using System;

namespace ObsaLor.Models
{
    public class CariEkstre
    {
        public int Sira { get; set; }
        public string Islem_Yeri { get; set; }
        public string Islem_Turu { get; set; }
        /// <summary>
        /// Every date property here is a non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Tarih { get; set; }
        public string Belge_No { get; set; }
        public double Tutar { get; set; }
        public string Aciklama { get; set; }
        /// <summary>
        /// Borc, Alacak, Tutar and Bakiye are separate settable doubles, and no member derives one
        /// from another.
        /// </summary>
        public double Borc { get; set; }
        public double Alacak { get; set; }

        public int a_tur { get; set; }
        public int a_id { get; set; }
        public string Cari_Kodu { get; set; }
        public string Cari_Adi { get; set; }
        public int a_yertur { get; set; }
        public int a_yerid { get; set; }
        public int a_ref_id { get; set; }
        public string Deger1 { get; set; }
        public string Deger2 { get; set; }
        public string Deger3 { get; set; }
        public string Deger4 { get; set; }
        public string Deger5 { get; set; }
        public int   a_sube_id { get; set; }
        public DateTime a_cdate { get; set; }
        public DateTime a_ctime { get; set; }
        public DateTime a_mdate { get; set; }
        public DateTime a_mtime { get; set; }
        public string Sube_Adi { get; set; }
        public DateTime VTarih { get; set; }
        /// <summary>
        /// Dov_Cins, a_dkur and a_dtut are stored side by side. Nothing here converts between them
        /// or the other amounts.
        /// </summary>
        public string Dov_Cins { get; set; }
        public double  a_dkur { get; set; }
        public double a_dtut { get; set; }
        public int a_did { get; set; }
        public double Bakiye { get; set; }
        public string Tur { get; set; }



    }
}
