/*
 * Plain data holder pairing an int Id and string Kod and Adi with a double Kur.
 */
namespace ObsaLor.Models
{
    public class Doviz
    {
        public int Id { get; set; }
        public string Kod { get; set; }
        public string Adi { get; set; }
        public double Kur { get; set; }

    }
}
