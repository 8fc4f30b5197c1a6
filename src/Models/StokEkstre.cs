/*
 * Plain data holder for one row. KMik is a string while CMik, GMik and Miktar are doubles, so KMik
 * must be parsed before any arithmetic with them.
 */
using System;

namespace ObsaLor.Models
{
    public class StokEkstre
    {
        public int Sira { get; set; }
        public DateTime Tarih { get; set; }
        public string Evrak_Adi { get; set; }
        public string Belge_No { get; set; }
        public string Musteri_Adi { get; set; }
        public double Tutar { get; set; }
        public string KMik { get; set; }
        public double Birim_Fiyat { get; set; }
        public double CMik { get; set; }
        public double GMik { get; set; }
        public double Miktar { get; set; }

    }
}
