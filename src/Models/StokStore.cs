/*
 * Plain data holder with Cikan, Giren and Kalan as separate doubles. Kalan is stored, not computed
 * from the other two.
 */
namespace ObsaLor.Models
{
    public class StokStore
    {

        public string Depo { get; set; }
        public string StokAdi { get; set; }
        public double Cikan { get; set; }
        public double Giren { get; set; }
        public double Kalan { get; set; }
        public string Birim { get; set; }



    }
}
