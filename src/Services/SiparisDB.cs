/*
 * Calls the Siparis endpoints of the web API to search, fetch and delete WSMaster records,
 * decoding each reply through the ApiRetval envelope. Search posts a WSMaster as a JSON filter and
 * Bring fetches by int id; both parse deger again as a list and fall back to an empty list on any
 * exception. Delete returns the server's envelope, or on failure one with a fixed message instead
 * of exception details.
 */
using ObsaLor.Models;
using static ObsaLor.Models.Siparis;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ObsaLor.Services
{
    public class SiparisDB
    {
        string Url = General.WebApiAdress + "Api/Siparis/";
        /// <summary>
        /// Static, so one client and its Accept header serve every SiparisDB object.
        /// </summary>
        static HttpClient client;
        HttpClient Client()
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json"); return client;
        }

        public async Task<IEnumerable<WSMaster>> Search(WSMaster siparis)
        {
            try
            {
                HttpClient client = Client();
                // The WSMaster argument is the filter body; the reply body is decoded whatever the
                // HTTP status.
                HttpResponseMessage message = await client.PostAsync(Url + "Search", new StringContent(JsonConvert.SerializeObject(siparis), Encoding.UTF8, "application/json"));

                string content = await message.Content.ReadAsStringAsync();
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                return JsonConvert.DeserializeObject<IEnumerable<WSMaster>>(RetVal.deger.ToString());
            }
            catch (Exception ex)
            {
                return new List<WSMaster>();
            }
        }

        public async Task<IEnumerable<WSMaster>> Bring(int Id)
        {
            try
            {
                HttpClient client = Client();
                string content = await client.GetStringAsync(Url + "Bring/" + Id);
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                // A false sonuc stores the server message in General.BringMesaj before deger is
                // decoded.
                if (!RetVal.sonuc) { General.BringMesaj = RetVal.mesaj; }
                return JsonConvert.DeserializeObject<IEnumerable<WSMaster>>(RetVal.deger.ToString());
            }
            catch (Exception ex)
            {
                return new List<WSMaster>();
            }
        }

        public async Task<ApiRetval> Delete(int Id)
        {
            // Client() runs before the try, so only the request and decoding are covered by the
            // catch.
            HttpClient client = Client();
            try
            {
                string content = await client.GetStringAsync(Url + "Delete/" + Id);
                return JsonConvert.DeserializeObject<ApiRetval>(content);
            }
            catch (Exception ex)
            {
                ApiRetval arVal = new ApiRetval();
                arVal.sonuc = false;
                arVal.deger = "";
                // The catch uses a fixed text instead of ex.ToString(), so the exception details
                // are not passed on.
                arVal.mesaj = "Web Servise erişilemedi.";
                return arVal;

            }
        }
    }
}
