/*
 * Sends a login request as JSON to the Kullanici endpoint and returns the server's ApiRetval; when
 * it reports success, the first returned user is stored in General.KUL.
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
    public class KullaniciDB
    {
        string Url = General.WebApiAdress + "Api/Kullanici/";

        public async Task<ApiRetval> Login(Kullanici user)
        {
            // A new HttpClient is created per call here and released when the call ends.
            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json");
            try
            {
                // PostAsync does not throw on an error status, so the body is decoded whatever the
                // status code.
                HttpResponseMessage message = await client.PostAsync(Url + "Login", new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json"));
                string content = await message.Content.ReadAsStringAsync();
                ApiRetval RetVal = JsonConvert.DeserializeObject<ApiRetval>(content);

                if (RetVal.sonuc)
                {
                    // Only the first element of the decoded list becomes General.KUL; if the list
                    // is empty, indexing throws and the catch returns a failed envelope even
                    // though the server reported success, leaving General.KUL unchanged.
                    List<Kullanici> arrLists = new List<Kullanici>(JsonConvert.DeserializeObject<IEnumerable<Kullanici>>(RetVal.deger.ToString()));
                    General.KUL = arrLists[0];
                }
                return RetVal;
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
