/*
 * Holds static state that the service classes read: the API base address, the Kullanici in KUL,
 * the shared Sepet and Doviz lists and the last Bring failure message. It also provides a helper
 * that stamps and saves a SilLog.
 */
using ObsaLor.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace ObsaLor.Services
{
    public static class General
    {
        public static string WebApiAdress { get; set; }
        /// <summary>
        /// The server that demo mode signs in to.
        /// </summary>
        public static string DemoWebApiAdress { get; set; } = "http://203.0.113.10:1881/";
        public static string PDA { get; set; }
        public static List<Sepet> SepetList { get; set; }
        public static List<Doviz> DovizList { get; set; }
        public static Kullanici KUL { get; set; }
        public static string BringMesaj { get; set; }

        public static void SilLogKaydet(SilLog _silLog)
        {
            var dbCls = new SilLogDB();
            // Today's short date text with midnight appended is parsed back, so Tarih holds today
            // at 00:00 under the current culture.
            _silLog.Tarih = Convert.ToDateTime(DateTime.Now.ToShortDateString() + " 00:00:00");
            // Saat keeps only the time of day on the fixed date 01.01.1900, for example 14:35
            // becomes 01.01.1900 14:35.
            _silLog.Saat = Convert.ToDateTime("01.01.1900 " + DateTime.Now.ToShortTimeString());
            // KUL must be set before this runs, or reading Id throws.
            _silLog.UserId = General.KUL.Id;
            dbCls.Save(_silLog);
        }
    }
}
