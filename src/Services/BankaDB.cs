/*
 * Handles Banka records and related lookup lists through a web API. Each public method gets the
 * one static HttpClient from Client(), joins a route onto Url, and unwraps the ApiRetval envelope
 * the server returns. Read methods turn the envelope's deger back into JSON text and parse it into
 * model objects. Save and Delete hand the envelope itself back. Any exception inside a method is
 * caught there and replaced by a blank object, an empty list or an envelope with sonuc false.
 */
using ObsaLor.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace ObsaLor.Services
{
    public class BankaDB
    {
        /// <summary>
        /// Built once, when the instance is constructed, so General.WebApiAdress must already be
        /// set by then, and later changes to it do not reach this instance. The address must end
        /// with a slash because "Api/Banka/" is joined on directly.
        /// </summary>
        private string Url = General.WebApiAdress + "Api/Banka/";

        /// <summary>
        /// The field is static, so the client outlives any one BankaDB and is shared by all of
        /// them; each other service class keeps its own.
        /// </summary>
        static HttpClient client;

        /// <summary>
        /// One HttpClient, built at the first call, serves every call; each request asks for a
        /// JSON reply.
        /// </summary>
        private HttpClient Client()
        {
            if (client != null) return client;
            client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            return client;
        }

        public async Task<Banka> Bring(int Id)
        {
            try
            {
                var client = Client();

                // GetStringAsync throws on a non-success HTTP status, which lands in the catch
                // below. Example: Id 7 requests the base address followed by Api/Banka/Bring/7.
                var json = await client.GetStringAsync(Url + "Bring/" + Id);
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // A false sonuc only copies mesaj into General.BringMesaj; parsing still goes on,
                // and if deger holds no usable list the catch returns a blank Banka.
                if (retval.sonuc == false)
                    General.BringMesaj = retval.mesaj;
                List<Banka> deger = new List<Banka>(JsonConvert.DeserializeObject<IEnumerable<Banka>>(retval.deger.ToString()));
                // Only the first record is kept; an empty list makes this indexer throw, so the
                // caller gets the blank Banka from the catch.
                return deger[0];
            }
            catch (Exception)
            {
                return new Banka();
            }
        }

        public async Task<IEnumerable<Banka>> List()
        {
            try
            {
                var client = Client();

                var json = await client.GetStringAsync(Url + "List");
                ApiRetval res = JsonConvert.DeserializeObject<ApiRetval>(json);
                // If the envelope or its deger is null, the resulting NullReferenceException is
                // caught and an empty list is returned.
                return JsonConvert.DeserializeObject<IEnumerable<Banka>>(res.deger.ToString());
            }
            catch (Exception)
            {
                return new List<Banka>();
            }
        }

        public async Task<IEnumerable<Banka>> Search(Banka banka)
        {
            try
            {
                var client = Client();
                // PostAsync, unlike GetStringAsync, does not throw on an error status, so an error
                // body is read and parsed too; if it is not an envelope with a list in deger, the
                // catch yields an empty list.
                var json = await (await client.PostAsync(Url + "Search", new StringContent(JsonConvert.SerializeObject(banka), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
                ApiRetval res = JsonConvert.DeserializeObject<ApiRetval>(json);
                return JsonConvert.DeserializeObject<IEnumerable<Banka>>(res.deger.ToString());
            }
            catch (Exception)
            {
                return new List<Banka>();
            }
        }

        public async Task<ApiRetval> Delete(long Id)
        {
            try
            {
                var client = Client();

                // Delete is sent as a GET with the id in the path; the long is appended as its
                // decimal text.
                var json = await client.GetStringAsync(Url + "Delete/" + Id);
                return JsonConvert.DeserializeObject<ApiRetval>(json);
            }
            catch (Exception r)
            {
                ApiRetval res = new ApiRetval();
                res.deger = "";
                res.sonuc = false;
                // Exception.ToString carries the type, message and stack trace to the caller in
                // mesaj.
                res.mesaj = r.ToString();
                return res;
            }
        }

        public async Task<ApiRetval> Save(Banka banka)
        {
            try
            {
                var client = Client();
                // The model goes out as a UTF-8 JSON body, and the server's envelope is returned
                // whatever its sonuc says.
                var json = await (await client.PostAsync(Url + "Save", new StringContent(JsonConvert.SerializeObject(banka), Encoding.UTF8, "application/json"))).Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<ApiRetval>(json);
            }
            catch (Exception ex)
            {
                ApiRetval res = new ApiRetval();
                res.deger = "";
                res.sonuc = false;
                res.mesaj = ex.ToString();
                return res;
            }
        }

        public async Task<List<Bankalar>> BankaList()
        {
            try
            {
                var client = Client();

                var json = await client.GetStringAsync(Url + "BankaList");
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // Copying into a List gives callers the List type; if parsing yields null, the
                // List constructor throws and the catch returns an empty list, so this method
                // never returns null.
                return new List<Bankalar>(JsonConvert.DeserializeObject<IEnumerable<Bankalar>>(retval.deger.ToString()));
            }
            catch (Exception)
            {
                return new List<Bankalar>();
            }
        }

        public async Task<List<BankaTaksit>> BankaTaksitList()
        {
            try
            {
                var client = Client();

                var json = await client.GetStringAsync(Url + "BankaTaksitList");
                ApiRetval retval = JsonConvert.DeserializeObject<ApiRetval>(json);
                // The same shape as BankaList, parsed as BankaTaksit rows from the BankaTaksitList
                // route.
                return new List<BankaTaksit>(JsonConvert.DeserializeObject<IEnumerable<BankaTaksit>>(retval.deger.ToString()));
            }
            catch (Exception)
            {
                return new List<BankaTaksit>();
            }
        }
    }
}
