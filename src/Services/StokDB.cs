/*
 * Calls the Stok endpoints of the web API to list, fetch, search, save and delete Stok items, and
 * to read the Birimler and Gruplar lists and the Ekstre and Store lists for one id. Every method
 * takes the shared HttpClient before its try block and then decodes the ApiRetval envelope,
 * parsing the deger JSON text again into the requested type. Bring and the List-returning reads
 * fall back to a new Stok or an empty list; Delete and Save return the envelope, or a failed one
 * with a fixed message.
 */
using ObsaLor.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ObsaLor.Services
{
    public class StokDB
    {
        /// <summary>
        /// Read from General.WebApiAdress at construction; e.g. Ekstre(5) requests WebApiAdress +
        /// "Api/Stok/Ekstre/5".
        /// </summary>
        string Url = General.WebApiAdress + "Api/Stok/";
        /// <summary>
        /// Static, so every StokDB object shares one client, created on first use.
        /// </summary>
        static HttpClient client;
        HttpClient Client() 
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json"); return client;
        }

        public async Task<IEnumerable<Stok>> List()
        {
            HttpClient client = Client();
            try
            {
                string content = await client.GetStringAsync(Url + "List");
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                // The deger text is parsed straight into an IEnumerable<Stok>, without the List
                // copy that Birimler makes.
                return JsonConvert.DeserializeObject<IEnumerable<Stok>>(RetVal.deger.ToString());
            }
            catch (Exception ex)
            {
                return JsonConvert.DeserializeObject<IEnumerable<Stok>>("");
            }
        }

        public async Task<Stok> Bring(int Id)
        {
            HttpClient client=Client();
            try
            {
                string content = await client.GetStringAsync(Url + "Bring/" + Id);
                ApiRetval RetVal= JsonConvert.DeserializeObject<ApiRetval>(content);
                // A false sonuc is stored in General.BringMesaj before decoding; if deger decodes
                // to an empty list, Liste[0] throws and the caller gets a new Stok with default
                // fields.
                if (!RetVal.sonuc) { General.BringMesaj = RetVal.mesaj; }
                List<Stok> Liste = new List<Stok>(JsonConvert.DeserializeObject<IEnumerable<Stok>>(RetVal.deger.ToString()));
                return Liste[0];
            }
            catch (Exception ex)
            {
                return new Stok();
            }
        }

        public async Task<ApiRetval> Delete(int Id)
        {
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
                arVal.mesaj = "Web Servise erişilemedi.";
                // The fixed message replaces the exception text, so mesaj never holds stack
                // details here.
                return arVal;   

                    }
        }

        public async Task<IEnumerable<Stok>> Search(Stok stk, bool CaseInsensitive = false)
        { 
        HttpClient client=Client();
            try
            {
                // The flag is appended through bool.ToString, so the query reads
                // "Search?CaseInsensitive=True" or "Search?CaseInsensitive=False"; the Stok object
                // itself is the filter body.
                HttpResponseMessage message = await client.PostAsync(Url + "Search?CaseInsensitive=" + CaseInsensitive, new StringContent(JsonConvert.SerializeObject(stk), Encoding.UTF8, "application/json"));

                // PostAsync does not throw on an error status, so the body is decoded whatever the
                // status code.
                string content = await message.Content.ReadAsStringAsync();
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                return JsonConvert.DeserializeObject<IEnumerable<Stok>>(RetVal.deger.ToString());
            }
            catch (Exception ex)
            {
                return JsonConvert.DeserializeObject<IEnumerable<Stok>>("");
            }
        }

        public async Task<ApiRetval> Save(Stok stk)
        {
            HttpClient client = Client();
            try
            {
                HttpResponseMessage message = await client.PostAsync(Url + "Save", new StringContent(JsonConvert.SerializeObject(stk), Encoding.UTF8, "application/json"));
                string content = await message.Content.ReadAsStringAsync();
                // A server reply that is still an envelope comes back with its own sonuc and
                // mesaj, even for an error status.
                return JsonConvert.DeserializeObject<ApiRetval>(content);
            }
            catch (Exception ex)
            {
                ApiRetval arVal = new ApiRetval();
                arVal.sonuc = false;
                arVal.deger = "";
                arVal.mesaj = "Web Servise erişilemedi.";
                return arVal;

            }
        }

        public async Task<List<Birimler>> Birimler()
        {
            HttpClient client = Client();
            try
            {
                string content = await client.GetStringAsync(Url + "Birimler");
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                // Copied into a List so callers can index it; a null deger throws on ToString and
                // yields the empty list from the catch.
                return new List<Birimler>(JsonConvert.DeserializeObject<IEnumerable<Birimler>>(RetVal.deger.ToString()));
            }
            catch (Exception ex)
            {
                return new List<Birimler>();
            }
        }


        public async Task<List<Gruplar>> Gruplar(int Yer)
        {
            HttpClient client = Client();
            try
            {
                // Yer is appended as a path segment; e.g. Gruplar(2) requests
                // .../Api/Stok/Gruplar/2.
                string content = await client.GetStringAsync(Url + "Gruplar/"+Yer);
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                return new List<Gruplar>(JsonConvert.DeserializeObject<IEnumerable<Gruplar>>(RetVal.deger.ToString()));
            }
            catch (Exception ex)
            {
                return new List<Gruplar>();
            }
        }

        public async Task<List<StokEkstre>> Ekstre(int Id)
        {
            HttpClient client = Client();
            try
            {
                string content = await client.GetStringAsync(Url + "Ekstre/"+Id);
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                // The rows keep the order in which the JSON lists them, and any failure gives an
                // empty list, never null.
                return new List<StokEkstre>(
                    JsonConvert.DeserializeObject<IEnumerable<StokEkstre>>(RetVal.deger.ToString()));
            }
            catch (Exception ex)
            {
                return new List<StokEkstre>();
            }
        }

        public async Task<List<StokStore>> Store(int Id)
        {
            HttpClient client= Client();
            try
            {
                string content = await client.GetStringAsync(Url + "Store/" + Id);
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                // Same pattern as Ekstre: Id is the last path segment, and the decoded rows are
                // copied into a new List.
                return new List<StokStore>(
                    JsonConvert.DeserializeObject<IEnumerable<StokStore>>(RetVal.deger.ToString()));
            }
            catch (Exception ex)
            {
                return new List<StokStore>();
            }
        }
    }
}
