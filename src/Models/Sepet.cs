/*
 * Plain data holder for one line: a Stok reference, Miktar, price, discount and amount doubles,
 * and CariId and CariAdi. Tutar is stored, not computed.
 */
namespace ObsaLor.Models
{
    public class Sepet
    {
        public string Pda { get; set; }
        public int Sira { get; set; }
        public Stok StokId { get; set; }
        public double Miktar { get; set; }
        public double Fiyat { get; set; }
        public double FiyatG { get; set; }
        public double Tutar { get; set; }
        public double IskTutar { get; set; }
        public double Iskonto { get; set; }
        public double IskontoY { get; set; }
        public int CariId { get; set; }
        public string CariAdi { get; set; }

    }
}
