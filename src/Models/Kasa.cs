/*
 * Plain data holder with no logic, made of ints, strings, two DateTime values and a double Tutar.
 */
using System;

namespace ObsaLor.Models
{
    public class Kasa
    {
        /// <summary>
        /// Tur is an int and IslemTuru is a separate string. The two are not tied together here.
        /// </summary>
        public int Tur { get; set; }
        public int Id { get; set; }
        public int CariId { get; set; }
        public int KasaId { get; set; }
        public string CariAdi { get; set; }
        public string KasaAdi { get; set; }
        public string BelgeNosu { get; set; }
        public DateTime Tarih { get; set; }
        public DateTime VadeTarihi { get; set; }
        public string Aciklama { get; set; }
        public double Tutar { get; set; }
        public int SubeId { get; set; }
        public string IslemTuru { get; set; }

    }
}
