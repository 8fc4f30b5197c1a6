/*
 * Reply envelope every service call decodes: success flag, payload, message.
 */
namespace ObsaLor.Models
{
    public class ApiRetval
    {
        public bool sonuc { get; set; }

        public object deger { get; set; }

        public string mesaj { get; set; }
    }
}
