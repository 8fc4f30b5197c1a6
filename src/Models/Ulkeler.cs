/*
 * Plain data holder of an int a_id and a string a_adi.
 */
namespace ObsaLor.Models

{
    public class Ulkeler
    {
        public int a_id { get; set; }
        public string a_adi { get; set; }
    }
}
