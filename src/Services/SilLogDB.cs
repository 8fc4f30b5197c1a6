/*
 * Posts a SilLog record as UTF-8 JSON to "Api/SilLog/Save" through an HttpClient shared by all
 * SilLogDB objects and returns the server's ApiRetval; any exception becomes a failed ApiRetval
 * whose mesaj holds the exception text.
 */
using ObsaLor.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;

namespace ObsaLor.Services
{
    public class SilLogDB
    {
        string Url = General.WebApiAdress + "Api/SilLog/";

        static HttpClient client;
        HttpClient Client()
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json"); return client;

        }

        public async Task<ApiRetval> Save(SilLog silLog)
        {
            try
            {
                HttpClient client = Client();
                HttpResponseMessage message = await client.PostAsync(Url + "Save", new StringContent(JsonConvert.SerializeObject(silLog), Encoding.UTF8, "application/json"));
                // An HTTP error status does not throw here; its body is still decoded, and only a
                // body that fails to parse reaches the catch.
                string content = await message.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<ApiRetval>(content);
            }
            catch (Exception ex)
            {
                ApiRetval rtVal = new ApiRetval();
                rtVal.deger = "";
                rtVal.sonuc = false;
                rtVal.mesaj = ex.ToString();
                return rtVal;
            }

        }
    }
}
