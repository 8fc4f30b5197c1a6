/*
 * Plain data holder. Tarih and Saat are both full DateTime values, each storing a date and a time
 * of day. Which part matters is decided by the code that fills them.
 */
using System;

namespace ObsaLor.Models
{
    public class SilLog
    {
        public string Sistem { get; set; }
        public string Islem { get; set; }
        public int Tur { get; set; }
        public int Id { get; set; }
        public string Kod { get; set; }
        public string Belge { get; set; }
        public string Ad { get; set; }
        public string Notlar { get; set; }
        public int  UserId { get; set; }
        public DateTime Tarih { get; set; }
        public DateTime Saat { get; set; }

    }
}
