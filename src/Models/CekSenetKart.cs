/*
 * Plain data holder for one record, with no logic. It mixes int ids, strings, doubles and DateTime
 * values under a_-prefixed names.
 */
using System;

namespace ObsaLor.Models
{
    public class CekSenetKart
    {
        public int a_id { get; set; }
        /// <summary>
        /// a_tur is a string here but an int in CariEkstre, so values cannot be copied between the
        /// two without conversion.
        /// </summary>
        public string a_tur { get; set; }
        public int a_grpid { get; set; }
        public int a_cid { get; set; }
        /// <summary>
        /// a_vadetar, a_tanzimtar, a_cdate and a_mdate are non-nullable, so an unset date reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime a_vadetar { get; set; }
        public DateTime a_tanzimtar { get; set; }
        public string a_portno { get; set; }
        public string a_ilsube { get; set; }
        public string a_odyeri { get; set; }
        public string a_serino { get; set; }
        public string a_borclu { get; set; }
        public string a_kefil1 { get; set; }
        public string a_kefil2 { get; set; }
        /// <summary>
        /// a_tutar, a_dkur and a_dtut are independent doubles. Nothing here computes one from the
        /// others.
        /// </summary>
        public double a_tutar { get; set; }
        public string a_banka { get; set; }
        public string a_sube { get; set; }
        public string a_hesap { get; set; }
        public int a_puladet { get; set; }
        public int a_bankaid { get; set; }
        public int a_did { get; set; }
        public double a_dkur { get; set; }
        public double a_dtut { get; set; }
        public string a_vnosu { get; set; }
        public string a_vdairesi { get; set; }
        public string a_tcnosu { get; set; }
        public string a_iban { get; set; }
        /// <summary>
        /// a_durum is a bare int, and which values it may take is decided by the code that sets and
        /// reads it.
        /// </summary>
        public int a_durum { get; set; }
        public int a_cuser { get; set; }
        public DateTime a_cdate { get; set; }
        public int a_muser { get; set; }
        public DateTime a_mdate { get; set; }
        public int a_refid { get; set; }
        public int a_partah { get; set; }
        public string a_devir { get; set; }
        public int a_cirocari { get; set; }
        public int a_tahtembanka { get; set; }
        public int a_devdurum { get; set; }
        public int a_subeId { get; set; }
        public string a_cariAdi { get; set; }

    }
}
