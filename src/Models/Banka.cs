/*
 * Plain data classes with only auto-properties and no logic: Banka, a dated row with ids, amount
 * and texts; Bankalar, an int id plus two strings; BankaTaksit, pairing a_bankaid with a_taksay.
 */
using System;

namespace ObsaLor.Models
{
    public class Banka
    {
        public int Tur { get; set; }
        public int Id { get; set; }
        public int CariId { get; set; }
        public int BankaId { get; set; }
        public string CariAdi { get; set; }
        public string BankaAdi { get; set; }
        public string BelgeNosu { get; set; }
        public string IslemTuru { get; set; }
        /// <summary>
        /// If never set, both dates hold DateTime.MinValue, because DateTime is a non-nullable
        /// value type.
        /// </summary>
        public DateTime Tarih { get; set; }
        public DateTime VadeTarihi { get; set; }
        public string Aciklama { get; set; }
        public double Tutar { get; set; }
        public int SubeId { get; set; }
        public int KKSTur { get; set; }
        public int KKSTaksit { get; set; }
    }

    public class Bankalar
    {
        public int a_id { get; set; }
        public string a_kod { get; set; }
        public string a_adi { get; set; }

    }

    public class BankaTaksit
    {
        public int a_bankaid { get; set; }
        public int a_taksay { get; set; }
    }
}
