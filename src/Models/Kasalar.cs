/*
 * Plain data holder of an int a_id and two strings, a_kod and a_adi.
 */
namespace ObsaLor.Models
{
    public class Kasalar
    {
        public int a_id { get; set; }
        public string a_kod { get; set; }
        public string a_adi { get; set; }
    }
}
