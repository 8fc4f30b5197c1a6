/*
 * Searches, fetches, sends and deletes WFMaster records through a web API, using one static
 * HttpClient and the ApiRetval envelope. The static import of ObsaLor.Models.Fatura lets the
 * nested WFMaster type be named without a prefix. Search and Bring parse deger into WFMaster
 * lists. FaturaSend and Delete return the server's envelope. Exceptions are caught inside each
 * method.
 */
using ObsaLor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static ObsaLor.Models.Fatura;

namespace ObsaLor.Services
{
    public class FaturaDB
    {
        /// <summary>
        /// Taken from General.WebApiAdress at construction, so that address must be set first and
        /// end with a slash.
        /// </summary>
        private string Url = General.WebApiAdress + "Api/Fatura/";

        static HttpClient client;

        private HttpClient Client()
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            return client;
        }
        public async Task<IEnumerable<WFMaster>> Search(WFMaster fatura)
        {
            try
            {
                var client = Client();
                // The filter is posted as UTF-8 JSON; an error status does not throw, so an error
                // body is parsed and, failing that, an empty list is returned.
                var json = await (await client.PostAsync(Url + "Search", new StringContent(JsonConvert.SerializeObject(fatura), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
                ApiRetval res = JsonConvert.DeserializeObject<ApiRetval>(json);
                return JsonConvert.DeserializeObject<IEnumerable<WFMaster>>(res.deger.ToString());
            }
            catch (Exception)
            {
                return new List<WFMaster>();
            }
        }

        public async Task<IEnumerable<WFMaster>> Bring(int Id)
        {
            try
            {
                var client = Client();

                var json = await client.GetStringAsync(Url + "Bring/" + Id);
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // A false sonuc is recorded in General.BringMesaj, but parsing goes on.
                if (retval.sonuc == false)
                    General.BringMesaj = retval.mesaj;
                // Unlike the other Bring methods, the whole parsed sequence is returned, not just
                // its first element.
                return JsonConvert.DeserializeObject<IEnumerable<WFMaster>>(retval.deger.ToString());
            }
            catch (Exception)
            {
                return new List<WFMaster>();
            }

        }

        /// <summary>
        /// Takes a string id and asks the server to send the invoice.
        /// </summary>
        public async Task<ApiRetval> FaturaSend(string Id)
        {
            try
            {
                var client = Client();

                // The string id is appended as given, without URL encoding.
                var json = await client.GetStringAsync(Url + "FaturaSend/" + Id);
                return JsonConvert.DeserializeObject<ApiRetval>(json);
            }
            catch (Exception ex)
            {
                ApiRetval res = new ApiRetval();
                res.deger = "";
                res.sonuc = false;
                // mesaj gets the full exception text, including the stack trace.
                res.mesaj = ex.ToString();
                return res;
            }
        }

        /// <summary>
        /// Failure hides the exception behind a fixed message, unlike FaturaSend.
        /// </summary>
        public async Task<ApiRetval> Delete(int Id)
        {
            // Fetched before the try, so only the request and parsing are covered by the catch.
            var client = Client();

            try
            {
                var json = await client.GetStringAsync(Url + "Delete/" + Id);
                return JsonConvert.DeserializeObject<ApiRetval>(json);
            }
            catch (Exception)
            {
                ApiRetval res = new ApiRetval();
                res.sonuc = false;
                res.deger = "";
                res.mesaj = "Web Servise erişilemedi.";
                return res;
            }
        }

    }
}
