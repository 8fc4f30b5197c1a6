/*
 * Plain data holder with a single string, a_adi, and no logic.
 */
namespace ObsaLor.Models
{
    public class Birimler
    {
        public string a_adi { get; set; }

    }
}
