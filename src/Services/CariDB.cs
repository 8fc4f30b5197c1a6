/*
 * Handles Cari records, their Ekstre rows, and the Ulkeler and Sehirler lookup lists through a web
 * API. Each call gets the static HttpClient from Client(), joins a route onto Url and parses the
 * ApiRetval envelope. Record and list data come from deger, which is turned back into text and
 * parsed again into the model type. Save, Delete and EkstreSend return the envelope itself.
 * Exceptions are caught inside each method and become empty lists, a blank Cari or an envelope
 * with sonuc false and the exception text in mesaj.
 */
using ObsaLor.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ObsaLor.Services
{
    public class CariDB
    {
        /// <summary>
        /// Read when the instance is constructed, so General.WebApiAdress must be set first and end
        /// with a slash.
        /// </summary>
        private string Url = General.WebApiAdress + "Api/Cari/";

        /// <summary>
        /// One static client per class, shared by all CariDB instances and created on the first
        /// Client() call.
        /// </summary>
        static HttpClient client;

        private HttpClient Client()
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            return client;
        }

        public async Task<IEnumerable<Cari>> List()
        {
            try
            {
                var client = Client();

                var json = await client.GetStringAsync(Url + "List");
                ApiRetval res = JsonConvert.DeserializeObject<ApiRetval>(json);
                // A null envelope or deger throws here and is turned into an empty list by the
                // catch.
                return JsonConvert.DeserializeObject<IEnumerable<Cari>>(res.deger.ToString());
            }
            catch (Exception)
            {
                return new List<Cari>();
            }
        }

        public async Task<Cari> Bring(int Id)
        {
            try
            {
                var client = Client();

                var json = await client.GetStringAsync(Url + "Bring/" + Id);
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // The failure message is stored for callers in General.BringMesaj, but parsing
                // still runs; a missing or empty deger ends in the blank Cari below.
                if (retval.sonuc == false)
                    General.BringMesaj = retval.mesaj;
                List<Cari> deger = new List<Cari>(JsonConvert.DeserializeObject<IEnumerable<Cari>>(retval.deger.ToString()));
                // Only the first record is returned; an empty list throws on this index, and the
                // caller receives a new Cari instead.
                return deger[0];
            }
            catch (Exception)
            {
                return new Cari();
            }
        }

        public async Task<ApiRetval> Delete(int Id)
        {
            try
            {
                var client = Client();

                // Removal runs over GET with the id in the path. A non-success status throws and
                // becomes a false envelope.
                var json = await client.GetStringAsync(Url + "Delete/" + Id);
                return JsonConvert.DeserializeObject<ApiRetval>(json);
            }
            catch (Exception ex)
            {
                var res = new ApiRetval();
                res.deger = "";
                res.sonuc = false;
                // mesaj receives the full exception text, stack trace included.
                res.mesaj = ex.ToString();
                return res;
            }
        }

        public async Task<IEnumerable<Cari>> Search(Cari cari)
        {
            try
            {
                var client = Client();
                // The filter Cari is posted as UTF-8 JSON. An error status does not throw here, so
                // its body is parsed too, and an unparsable body ends in an empty list.
                var json = await (await client.PostAsync(Url + "Search", new StringContent(JsonConvert.SerializeObject(cari), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();

                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                return JsonConvert.DeserializeObject<IEnumerable<Cari>>(retval.deger.ToString());
            }
            catch (Exception)
            {
                return new List<Cari>();
            }
        }

        public async Task<ApiRetval> Save(Cari cari)
        {
            try
            {
                var client = Client();
                var json = await (await client.PostAsync(Url + "Save", new StringContent(JsonConvert.SerializeObject(cari), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();

                // The server's envelope is passed back whether or not sonuc is true.
                return JsonConvert.DeserializeObject<ApiRetval>(json);
            }
            catch (Exception ex)
            {
                var res = new ApiRetval();
                res.deger = "";
                res.sonuc = false;
                res.mesaj = ex.ToString();
                return res;
            }
        }

        public async Task<List<Ulkeler>> Ulkeler()
        {
            try
            {
                var client = Client();

                var json = await client.GetStringAsync(Url + "Ulkeler");
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // Copying into a List means a null parse result makes the constructor throw, so
                // the caller still gets an empty list rather than null.
                return new List<Ulkeler>(JsonConvert.DeserializeObject<IEnumerable<Ulkeler>>(retval.deger.ToString()));
            }
            catch (Exception)
            {
                return new List<Ulkeler>();
            }
        }

        public async Task<List<Sehirler>> Sehirler()
        {
            try
            {
                var client = Client();

                var json = await client.GetStringAsync(Url + "Sehirler");
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // Same pattern as Ulkeler, parsed as Sehirler from its own route.
                return new List<Sehirler>(JsonConvert.DeserializeObject<IEnumerable<Sehirler>>(retval.deger.ToString()));
            }
            catch (Exception)
            {
                return new List<Sehirler>();
            }
        }

        public async Task<List<CariEkstre>> Ekstre(int Id)
        {
            try
            {
                var client = Client();

                // The id goes into the path as Ekstre/{Id}; the rows in deger are parsed as
                // CariEkstre entries and copied into a list.
                var json = await client.GetStringAsync(Url + "Ekstre/" + Id);
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                return new List<CariEkstre>(JsonConvert.DeserializeObject<IEnumerable<CariEkstre>>(retval.deger.ToString()));

            }
            catch (Exception)
            {
                return new List<CariEkstre>();
            }
        }

        public async Task<ApiRetval> EkstreSend(int Id)
        {
            try
            {
                var client = Client();

                // Only the server acts on this id; its envelope is handed back and nothing is
                // parsed from deger here.
                var json = await client.GetStringAsync(Url + "EkstreSend/" + Id);
                return JsonConvert.DeserializeObject<ApiRetval>(json);
            }
            catch (Exception ex)
            {
                // The same false envelope as Delete and Save; the order of the assignments has no
                // effect.
                var res = new ApiRetval();
                res.mesaj = ex.ToString();
                res.sonuc = false;
                res.deger = "";
                return res;
            }
        }

    }
}
