/*
 * Plain data holder with int Id and GrupId, and string name, code and Sifre fields.
 */
namespace ObsaLor.Models
{
    public class Kullanici
    {
        public int Id { get; set; }
        public string Ad { get; set; }
        public string Kod { get; set; }
        public string Sifre { get; set; }
        public int GrupId { get; set; }

        /// <summary>
        /// Siler, Subeler and the Stk- and Cari-prefixed fields are all strings. Their format is
        /// set by the code that fills and reads them.
        /// </summary>
        public string Siler { get; set; }
        public string Subeler { get; set; }
        public string StkSiler { get; set; }
        public string StkEkler { get; set; }
        public string StkDuzelt { get; set; }

        public string CariSiler { get; set; }
        public string CariEkler { get; set; }
        public string CariDuzelt { get; set; }

    }
}
