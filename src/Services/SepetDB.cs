/*
 * Client for the Sepet endpoints of the web API. Most methods send one GET to a path under
 * "Api/Sepet/" with a string id appended and hand back the server's ApiRetval untouched; the two
 * list reads decode deger into Sepet objects, and Save posts a Sepet as UTF-8 JSON. All calls go
 * through one HttpClient shared by every SepetDB object. Each method turns any exception into an
 * empty list or a failed ApiRetval whose mesaj holds the exception text, so callers check sonuc
 * instead of catching.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ObsaLor.Models;
using Newtonsoft.Json;

namespace ObsaLor.Services
{
    public class SepetDB
    { 
    
        /// <summary>
        /// Read once at construction; ids are appended as raw text, e.g. Order("12") requests
        /// WebApiAdress + "Api/Sepet/Order/12".
        /// </summary>
        string Url = General.WebApiAdress + "Api/Sepet/";

        /// <summary>
        /// Static, so the single instance and its Accept header are shared by every SepetDB object.
        /// </summary>
        static HttpClient client;

        /// <summary>
        /// One client for every call, always asking for a JSON reply.
        /// </summary>
        HttpClient Client() { if (client != null) return client; client = new HttpClient(); client.DefaultRequestHeaders.Add("Accept", "application/json"); return client; }

        public async Task<ApiRetval> MailSend(string Id)
        {
            try
            {
                HttpClient client = Client();
                string content = await client.GetStringAsync(Url + "MailSend/" + Id);
                // The reply is returned as-is; deger is left as a raw JSON token for the caller to
                // interpret.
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

        public async Task<IEnumerable<Sepet>> List()
        {
            try
            {
                HttpClient client = Client();
                string content = await client.GetStringAsync(Url + "List");
                        ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                // A null deger makes ToString throw, and the catch then returns an empty list.
                return JsonConvert.DeserializeObject<IEnumerable<Sepet>>(RetVal.deger.ToString());
            }
            catch (Exception ex)
            {
                return new List<Sepet>();
            }
        }

        public async Task<ApiRetval> Order(string Id)
        {
            try
            {
                HttpClient client = Client();
                // A non-success status makes GetStringAsync throw, so the caller gets sonuc false
                // with the exception text rather than the server's own reply.
                string content = await client.GetStringAsync(Url + "Order/" + Id);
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

        public async Task<ApiRetval> Invoice(string Id)
        {
            try
            {
                HttpClient client = Client();
                // Same shape as Order: the server's envelope on success, a failed envelope built
                // here on any exception.
                string content = await client.GetStringAsync(Url + "Invoice/" + Id);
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

        public async Task<IEnumerable<Sepet>> Bring(string Id)
        {
            try
            {
                HttpClient client = Client();
                string content = await client.GetStringAsync(Url + "Bring/" + Id);
                        ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);
                // A false sonuc is recorded in General.BringMesaj before decoding, so an empty
                // list can come back alongside a message.
                if (!RetVal.sonuc) { General.BringMesaj = RetVal.mesaj; }
                // Unlike the single-record reads in KasaDB and StokDB, the whole decoded list is
                // returned.
                return JsonConvert.DeserializeObject<IEnumerable<Sepet>>(RetVal.deger.ToString());
            }
            catch (Exception ex)
            {
                return new List<Sepet>();
            }
        }

        public async Task<ApiRetval> Delete(string Id)
        {
            try
            {
                HttpClient client = Client();
                // The string id goes into the path unchanged; Delete("") requests
                // .../Api/Sepet/Delete/.
                string content = await client.GetStringAsync(Url + "Delete/" + Id);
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

        public async Task<ApiRetval> Clean(string Id)
        {
            try
            {
                HttpClient client = Client();
                // The server's envelope is passed through; the caller reads sonuc to know the
                // outcome.
                string content = await client.GetStringAsync(Url + "Clean/" + Id);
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

        public async Task<ApiRetval> Save(Sepet sepet)
        {
            try
            {
                HttpClient client = Client();
                // PostAsync does not throw on an error status, so the body is decoded whatever the
                // status; only a body that fails to parse reaches the catch.
                HttpResponseMessage message = await client.PostAsync(Url + "Save", new StringContent(JsonConvert.SerializeObject(sepet), Encoding.UTF8, "application/json"));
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

        public async Task<ApiRetval> Customer(string cari)
        {
            try
            {
                HttpClient client = Client();
                // cari is appended raw as the last path segment; e.g. Customer("A1") requests
                // .../Api/Sepet/Customer/A1.
                string content = await client.GetStringAsync(Url + "Customer/" + cari);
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
