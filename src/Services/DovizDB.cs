/*
 * Fetches the Doviz list from the web API through a static HttpClient and returns the records
 * parsed from the envelope's deger.
 */
using ObsaLor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObsaLor.Services
{
    public class DovizDB
    {
        private string Url = General.WebApiAdress + "Api/Doviz/";

        static HttpClient client;

        private HttpClient Client()
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            return client;
        }

        public async Task<IEnumerable<Doviz>> List()
        {
            // Obtained outside the try block, so errors from creating the client are not caught.
            var client = Client();

            try
            {
                var json = await client.GetStringAsync(Url + "List");

                var retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                return JsonConvert.DeserializeObject<IEnumerable<Doviz>>(retval.deger.ToString());
            }
            catch (Exception)
            {
                // The fallback parses empty text instead of building a list, so callers should not
                // assume an empty collection.
                return JsonConvert.DeserializeObject<IEnumerable<Doviz>>("");
            }
        }
    }
}
