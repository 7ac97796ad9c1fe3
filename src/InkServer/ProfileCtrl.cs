/*
 * Fetches the signed-in user's profile. GetProfile sends a Bearer GET to /v1/me on
 * InkConfig.serverURL, and getProfileResponse deserializes the reply into UserRes or returns null
 * on a WebException. Callers reach one shared instance through GetInstance.
 */
using Agent.Models.InkServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net;

namespace Agent.InkServer
{
    class ProfileCtrl
    {
        private const string userInfoEndpoint = "/v1/me";
        private static ProfileCtrl instance;
        public static ProfileCtrl GetInstance()
        {
            if (instance == null)
                instance = new ProfileCtrl();
            return instance;
        }
        /// <summary>
        /// Takes the token as an argument and keeps no state; an empty token is not checked and is
        /// still sent in the header.
        /// </summary>
        public UserRes GetProfile(string access_token)
        {
            string url = "https://" + InkConfig.serverURL + userInfoEndpoint;
            System.Net.HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
            httpRequest.Method = "GET";
            httpRequest.ContentType = "application/json";
            httpRequest.Headers.Add("Authorization", "Bearer " + access_token);

            return getProfileResponse(httpRequest);

        }
        private UserRes getProfileResponse(HttpWebRequest request)
        {
            try
            {
                var returnData = request.GetResponse();

                using (StreamReader sr = new StreamReader(returnData.GetResponseStream()))
                {
                    string result = sr.ReadToEnd();
                    UserRes s = JsonConvert.DeserializeObject<UserRes>(result);
                    return s;

                }
            }
            catch (WebException webEx)
            {
                    // The error body is read but not kept, so the caller only sees null and has no
                    // error text or code to inspect.
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        var response = webEx.Response as HttpWebResponse;
                        if (response != null)
                        {
                            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                            {
                                string result = sr.ReadToEnd();
                            }

                        }
                    }
                return null;
                }
        }
    }
}
