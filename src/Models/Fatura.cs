/*
 * Holds one master record, WFaturaMaster, whose detays list carries WFDetay rows. Temizle resets
 * the record by replacing it with a fresh master.
 */
using System;
using System.Collections.Generic;

namespace ObsaLor.Models
{
    public class Fatura
    {
        public WFMaster WFaturaMaster = new WFMaster();
        public void Temizle()
        {
            // A new WFMaster has default values and a null detays list, so a list must be assigned
            // before any rows are added.
            WFaturaMaster = new WFMaster();

        }

        public class WFMaster
        {
            public int Id { get; set; }
            public DateTime Tarih { get; set; }
            public string Pda { get; set; }
            public double Tutar { get; set; }
            public int SiparisId { get; set; }
            public int CariId { get; set; }
            public string CariAdi { get; set; }
            public List<WFDetay> detays { get; set; }

        }


        public class WFDetay
        {
            public int Id { get; set; }
            public int MasterId { get; set; }
            public int Sira { get; set; }
            public double Tutar { get; set; }
            public double Miktar { get; set; }
            public double Iskonto { get; set; }
            public double Fiyat { get; set; }
            /// <summary>
            /// StokId holds a Stok object reference, not a numeric id.
            /// </summary>
            public Stok StokId { get; set; }
        }






    }
}
