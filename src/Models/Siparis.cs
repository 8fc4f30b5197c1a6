/*
 * Holds one WSMaster whose detays list carries WSDetay rows. The two nested types have the same
 * property names as the master and detail types in Fatura.
 */
using System;
using System.Collections.Generic;

namespace ObsaLor.Models
{
    public class Siparis
    {
        public WSMaster wSMaster = new WSMaster();

        public Siparis()
        {
            // After construction, wSMaster is a fresh WSMaster with default values and a null
            // detays list, which must be assigned before rows are added.
            wSMaster = new WSMaster();
        }

        public class WSMaster
        {
            public int Id { get; set; }
            public DateTime Tarih { get; set; }
            public string Pda { get; set; }
            public double Tutar { get; set; }
            public int SiparisId { get; set; }
            public int CariId { get; set; }
            public string CariAdi { get; set; }
            public List<WSDetay> detays { get; set; }

        }


        public class WSDetay
        {
            public int Id { get; set; }
            /// <summary>
            /// MasterId is a plain int that this code never links to the enclosing WSMaster. The
            /// caller sets it to match the master's Id.
            /// </summary>
            public int MasterId { get; set; }
            public int Sira { get; set; }
            public double Tutar { get; set; }
            public double Miktar { get; set; }
            public double Iskonto { get; set; }
            public double Fiyat { get; set; }
            public Stok StokId { get; set; }
        }

    }
}
