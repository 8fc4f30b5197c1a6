/*
 * Lists, fetches, searches, saves and deletes CekSenetKart records through a web API, using one
 * static HttpClient and the ApiRetval envelope like the other service classes. Unlike BankaDB and
 * CariDB, each method gets the client before its try block, so only the request and the parsing
 * are guarded. Failed reads return Newtonsoft's result for empty text rather than a new list.
 * Failed writes report a fixed message instead of the exception text.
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
    public class CekSenetDB
    {
        /// <summary>
        /// Fixed when the instance is constructed; General.WebApiAdress must be set beforehand and
        /// end with a slash.
        /// </summary>
        private string Url = General.WebApiAdress + "Api/CekSenet/";

        static HttpClient client;

        private HttpClient Client()
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            return client;
        }

        public async Task<IEnumerable<CekSenetKart>> List()
        {
            // Outside the try, so an exception while creating the client reaches the caller.
            var client = Client();

            try
            {

                var json = await client.GetStringAsync(Url + "List");
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // deger is serialized back to text and parsed as CekSenetKart items.
                return JsonConvert.DeserializeObject<IEnumerable<CekSenetKart>>(retval.deger.ToString());

            }
            catch (Exception)
            {
                // This fallback does not construct a list; callers get whatever Newtonsoft
                // produces for empty input.
                return JsonConvert.DeserializeObject<IEnumerable<CekSenetKart>>("");
            }
        }

        public async Task<CekSenetKart> Bring(int Id)
        {
            var client = Client();

            try
            {

                var json = await client.GetStringAsync(Url + "Bring/" + Id);
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // A false sonuc stores mesaj in General.BringMesaj, and parsing still proceeds.
                if (retval.sonuc == false)
                    General.BringMesaj = retval.mesaj;
                List<CekSenetKart> deger = new List<CekSenetKart>(JsonConvert.DeserializeObject<IEnumerable<CekSenetKart>>(retval.deger.ToString()));
                // The first record is returned; an empty result throws here and yields a blank
                // CekSenetKart.
                return deger[0];
            }
            catch (Exception)
            {
                return new CekSenetKart();
            }
        }

        public async Task<ApiRetval> Delete(int Id)
        {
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
                // Every failure, whether network, status or parse, gets this same fixed text, so
                // the cause is not passed on.
                res.mesaj = "Web Servise erişilemedi.";
                return res;
            }
        }

        public async Task<IEnumerable<CekSenetKart>> Search(CekSenetKart kart)
        {
            var client = Client();

            try
            {
                // The filter card is posted as UTF-8 JSON; an error status does not throw, so its
                // body still goes through parsing.
                var json = await (await client.PostAsync(Url + "Search", new StringContent(JsonConvert.SerializeObject(kart), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();

                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                return JsonConvert.DeserializeObject<IEnumerable<CekSenetKart>>(retval.deger.ToString());

            }
            catch (Exception)
            {
                // The same empty-text fallback as List, not a new list.
                return JsonConvert.DeserializeObject<IEnumerable<CekSenetKart>>("");
            }
        }

        public async Task<ApiRetval> Save(CekSenetKart kart)
        {
            var client = Client();
            try
            {
                var json = await (await client.PostAsync(Url + "Save", new StringContent(JsonConvert.SerializeObject(kart), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();

                // The server's envelope is returned unchanged, success or not.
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
