/*
 * Plain data holder of two strings, a_adi and a_ulke, with no logic.
 */
namespace ObsaLor.Models
{
    public class Sehirler
    {
        public string a_adi { get; set; }
        public string a_ulke { get; set; }

    }
}
