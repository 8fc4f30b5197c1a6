/*
 * Plain data holder of four int id fields and one string, a_adi, with no logic.
 */
namespace ObsaLor.Models
{
    public class Gruplar
    {

        public int a_id { get; set; }
        public int a_gid { get; set; }
        public int a_gid1 { get; set; }
        public int a_gid2 { get; set; }
        public string a_adi { get; set; }


    }
}
