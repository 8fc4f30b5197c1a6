/*
 * Plain data holder with no logic. It holds ids, code and name strings, a group of Fatura-prefixed
 * address and contact strings, tax strings, and double amounts.
 */
namespace ObsaLor.Models
{
    public class Cari
    {
        public int Id { get; set; }
        public string Kod { get; set; }
        public string Adi { get; set; }
        public string FaturaAdres1 { get; set; }
        public string FaturaAdres2 { get; set; }
        public string FaturaAdres3 { get; set; }
        public string FaturaTel { get; set; }
        public string FaturaFax { get; set; }
        public string FaturaGsm { get; set; }
        public string FaturaSehir { get; set; }
        public string FaturaEmail { get; set; }
        public string FaturaWeb { get; set; }
        public string FaturaPkod { get; set; }
        public int FaturaUlke { get; set; }
        public int SubeId { get; set; }
        public string VergiNo { get; set; }
        public string VergiDairesi { get; set; }

        /// <summary>
        /// Alacak, Borc and Bakiye are independent settable values. Nothing here computes Bakiye
        /// from the other two, so the code that fills the object must keep them consistent.
        /// </summary>
        public double Alacak { get; set; }
        public double Borc { get; set; }
        public double Bakiye { get; set; }
        public string Bakiyetur { get; set; }


    }
}
