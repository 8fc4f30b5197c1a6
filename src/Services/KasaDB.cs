/*
 * Client for the Kasa endpoints of the web API. Each method builds a URL from General.WebApiAdress
 * plus "Api/Kasa/", sends a GET or a JSON POST through one shared HttpClient, and decodes the
 * ApiRetval envelope. Read methods parse the envelope's deger text again into Kasa or Kasalar
 * objects, while write methods return the envelope itself. Every method wraps the request,
 * including getting the client, in a catch-all: reads fall back to an empty list or a new Kasa,
 * and writes fall back to a failed ApiRetval carrying the exception text.
 */
using ObsaLor.Models;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;

namespace ObsaLor.Services
{
    public class KasaDB
    {
        /// <summary>
        /// Built per instance when the object is created, so a later change to General.WebApiAdress
        /// is not seen by existing KasaDB objects; e.g. Bring(7) requests WebApiAdress +
        /// "Api/Kasa/Bring/7".
        /// </summary>
        string Url = General.WebApiAdress + "Api/Kasa/";

        /// <summary>
        /// Static, so every KasaDB object shares one client, created on first use; the Accept
        /// header is added only at that creation.
        /// </summary>
        static HttpClient client;
        HttpClient Client() 
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json"); return client;
          
        }

        public async Task<Kasa> Bring(int Id)
        {
            try
            {
                HttpClient client = Client();
                string content = await client.GetStringAsync(Url + "Bring/" + Id);
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                // A false sonuc only records the server message in General.BringMesaj, and
                // decoding still goes on; a null deger, a payload that is not a list, or an empty
                // list (Liste[0] throws) all end in the catch.
                if (!RetVal.sonuc) { General.BringMesaj = RetVal.mesaj; }
                // deger arrives as a JSON token, so ToString gives its JSON text, which is parsed
                // again as a list of Kasa; only the first element is returned.
                List<Kasa> Liste = new List<Kasa>(JsonConvert.DeserializeObject<IEnumerable<Kasa>>(RetVal.deger.ToString()));
                return Liste[0];
            }
            catch (Exception ex)
            {
                // The caller gets a Kasa with default field values, the same shape whether the id
                // was missing or the request failed.
                return new Kasa();
            }
        }

        public async Task<IEnumerable<Kasa>> List()
        {
            try
            {
                HttpClient client = Client();
                // GetStringAsync throws on a non-success HTTP status, which lands in the catch and
                // yields an empty list.
                string content = await client.GetStringAsync(Url + "List");
                        ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                return JsonConvert.DeserializeObject<IEnumerable<Kasa>>(RetVal.deger.ToString());
            }
            catch (Exception ex)
            {
                return new List<Kasa>();
            }
        }

        public async Task<IEnumerable<Kasa>> Search(Kasa kasa)
        {
            try
            {
                HttpClient client = Client();
                // The Kasa object itself is the filter, sent as UTF-8 JSON; PostAsync does not
                // throw on an error status, so the body is decoded either way, and only a body
                // that cannot be decoded falls to the empty-list catch.
                HttpResponseMessage message = await client.PostAsync(Url + "Search", new StringContent(JsonConvert.SerializeObject(kasa), Encoding.UTF8, "application/json"));

                string content = await message.Content.ReadAsStringAsync();
                        ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                return JsonConvert.DeserializeObject<IEnumerable<Kasa>>(RetVal.deger.ToString());
            }
            catch (Exception ex)
            {
                return new List<Kasa>();
            }
        }

        public async Task<ApiRetval> Delete(long Id)
        {
            try
            {
                HttpClient client = Client();
                // The id is a long here, appended as text; e.g. Delete(15) requests
                // .../Api/Kasa/Delete/15.
                string content = await client.GetStringAsync(Url + "Delete/" + Id);
                return JsonConvert.DeserializeObject<ApiRetval>(content);
            }
            catch (Exception ex)
            {
                ApiRetval rtVal = new ApiRetval();
                rtVal.deger = "";
                rtVal.sonuc = false;
                // ex.ToString() puts the exception type, message and stack trace into mesaj.
                rtVal.mesaj = ex.ToString();
                return rtVal;
            }
        }

        public async Task<ApiRetval> Save(Kasa kasa)
        {
            try
            {
                HttpClient client = Client();
                HttpResponseMessage message = await client.PostAsync(Url + "Save", new StringContent(JsonConvert.SerializeObject(kasa), Encoding.UTF8, "application/json"));
                // The body is read whatever the status code, so a server error reply that is still
                // an envelope comes back with its own sonuc and mesaj.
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


        public async Task<List<Kasalar>> KasaList(string Id)
        {
            try
            {
                HttpClient client = Client();
                // Id is a string appended as is; e.g. "3" gives .../KasaList/3, and an empty
                // string gives .../KasaList/.
                string content = await client.GetStringAsync(Url + "KasaList/" + Id);
                        ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                return new List<Kasalar>(JsonConvert.DeserializeObject<IEnumerable<Kasalar>>(RetVal.deger.ToString()));
            }
            catch (Exception ex)
            {
                return new List<Kasalar>();
            }
        }
    }
}
