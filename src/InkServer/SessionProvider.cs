/*
 * Runs the OAuth login flow. Login picks the client credentials, starts an HttpListener on a
 * loopback redirect URI, opens the server's social login page and waits asynchronously for the
 * redirect. ListenerCallback answers the browser, takes the authorization code from the query
 * string and passes it through performCodeExchange to GetToken. GetToken posts to the token
 * endpoint, deserializes a Session, adds the email from ProfileCtrl and, for logins, hands the
 * session to MainFrm on the UI thread. clientID, clientSecret and the listener are shared across
 * these steps, so Refresh uses whichever client pair the last Login selected.
 */
using Agent;
using Agent.Models;
using Newtonsoft.Json;
using SentryDotnetDiagnostics;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace Agent.InkServer
{
    class SessionProvider
    {

        public enum LOGIN_TYPE
        {
            Google,
            Apple
        }

        private const string clientID_google = "YOUR_GOOGLE_CLIENT_ID";
        private const string clientSecret_google = "YOUR_GOOGLE_CLIENT_SECRET";
        private const string clientID_apple = "YOUR_APPLE_CLIENT_ID";
        private const string clientSecret_apple = "YOUR_APPLE_CLIENT_SECRET";
        /// <summary>
        /// Starts as the Google pair, so a Refresh before any Login uses those credentials.
        /// </summary>
        private string clientID = clientID_google;
        private string clientSecret = clientSecret_google;
        private string redirectURI = string.Format("http://{0}:{1}/", IPAddress.Loopback, 52094);
        private const string tokenEndpoint = "/oauth/token";
        /// <summary>
        /// The listener for the current login; each Login replaces it, and GetToken's finally
        /// aborts it after a login exchange.
        /// </summary>
        private HttpListener http;
        private IAsyncResult iAsyncResult;
        private string errorMessage = null;

        private static SessionProvider instance;

        public SessionProvider()
        {

        }
        public static SessionProvider GetInstance()
        {
            if (instance == null)
                instance = new SessionProvider();
            return instance;
        }

        public static SentryService sentry = SentryService.Instance;

        public string GetLastError()
        {
            return errorMessage;
        }

        /// <summary>
        /// True only means the listener is waiting; whether login succeeded is known later, when
        /// GetToken calls MainFrm.Login.
        /// </summary>
        public bool Login(LOGIN_TYPE loginType)
        {
            
            if (loginType == LOGIN_TYPE.Apple)
            {
                clientID = clientID_apple;
                clientSecret = clientSecret_apple;
            }
            else if (loginType == LOGIN_TYPE.Google)
            {
                clientID = clientID_google;
                clientSecret = clientSecret_google;
            }
            else
                return false;

            // An earlier listener still holding the same prefix would make the new one fail to
            // start, so it is aborted first.
            if (http != null)
            {
                http.Abort();
                http = null;
            }


            http = new HttpListener();
            http.Prefixes.Add(redirectURI);
            try
            {
                // Start throws HttpListenerException, for example when the prefix is already
                // registered; the message is kept for GetLastError.
                http.Start();
            }
            catch (HttpListenerException e)
            {
                errorMessage = e.Message;
                return false;
            }

            try
            {
                string urlString = "https://" + InkConfig.serverURL + "/login_social/" + clientID + "?redirect_uri=" + redirectURI;
                Util.ShowURL(urlString);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // If the browser cannot be opened, the failure is only reported to the sentry
                // service, and the method still goes on to wait for a callback.
                sentry.Capture(ex);

            }

            if (http != null)
            {
                // BeginGetContext accepts a single request, and the callback does not re-arm it,
                // so only the first redirect is handled.
                iAsyncResult = http.BeginGetContext(new AsyncCallback(ListenerCallback), http);

                return true;
            }
            return false;


        }

        public void ListenerCallback(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            // Stop or Close completes the pending BeginGetContext and invokes this callback;
            // returning here avoids calling EndGetContext on a closed listener.
            if (!listener.IsListening) return;  // called by Close()
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
            }
            catch
            {
                errorMessage = "listener callback error";
                return;  // an error such as IO exception
            }

            HttpListenerRequest request = context.Request;//creating the request object

            HttpListenerResponse response = context.Response;//creating the response object

            string responseString = "<html><head><meta http-equiv='refresh' content='10;url=https://google.com'></head><body>Please return to the app.</body></html>";
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
            response.ContentLength64 = buffer.Length;
            System.IO.Stream responseOutput = response.OutputStream;
            // The page is written before the query is checked, so the browser is answered even on
            // error. The continuation then stops and closes the listener, so later requests get no
            // answer.
            var writer=responseOutput.WriteAsync(buffer, 0, buffer.Length)
                .ContinueWith((task) =>
                {
                    responseOutput.Close();
                    listener.Stop();
                    listener.Close();
                    Console.WriteLine("HTTP server stopped.");
                });


            // An error redirect only logs to the console; errorMessage is not set and MainFrm is
            // not notified.
            if (request.QueryString.Get("error") != null)
            {
                Console.WriteLine("OAuth authorization error: {0}.", context.Request.QueryString.Get("error"));
                return;
            }
            if (request.QueryString.Get("code") == null)
            {
                Console.WriteLine("Malformed authorization response. ");
                return;
            }



            var code = context.Request.QueryString.Get("code");
            Console.WriteLine("Authorization code received.");
            performCodeExchange(code);
        }

        /// <summary>
        /// Builds the authorization_code form with the current client pair and the userdata.read
        /// scope. GetToken's return value is dropped, so the session reaches the app only through
        /// GetToken's MainFrm call.
        /// </summary>
        private void performCodeExchange(string code)
        {
            Console.WriteLine("Exchanging code for tokens...");


            // builds the  request
            string postData = "code=" + code +
            "&client_id=" + clientID +
            "&client_secret=" + clientSecret +
            "&scope=userdata.read" +
            "&grant_type=authorization_code";

            GetToken(postData);


        }

        /// <summary>
        /// Passes isLogin false, so no UI login happens and the listener is left alone; the caller
        /// gets the new Session or null.
        /// </summary>
        public Session Refresh(string refreshToken)
        {
            Console.WriteLine("Exchanging refresh token for access token...");

            string postData = "client_id=" + clientID +
                "&client_secret=" + clientSecret +
                "&refresh_token=" + refreshToken +
                "&grant_type=refresh_token";

            return GetToken(postData, false);
        }

        /// <summary>
        /// POSTs the form body as ASCII to /oauth/token and, on success, returns a Session with its
        /// email filled. An HTTP error status stores the raw body as errorMessage and returns null.
        /// Any other exception reaches the outer catch, is logged and also yields null.
        /// </summary>
        private Session GetToken(string body, bool isLogin = true)
        {
            try
            {
                // sends the request
                string url = "https://" + InkConfig.serverURL + tokenEndpoint;
                System.Net.HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.ASCII.GetBytes(body);

                httpRequest.ContentLength = data.Length;
                System.IO.Stream newStream = httpRequest.GetRequestStream();

                newStream.Write(data, 0, data.Length);
                newStream.Close();

                // gets the response
                try
                { 
                    var returnData = httpRequest.GetResponse();

                    using (StreamReader sr = new StreamReader(returnData.GetResponseStream()))
                    {
                        string result = sr.ReadToEnd();

                        Session s = JsonConvert.DeserializeObject<Session>(result);
                        // The fresh access token is used immediately to look up the profile, and
                        // the profile's email is copied into the session.
                        var userinfo = ProfileCtrl.GetInstance().GetProfile(s.access_token);
                        s.email = userinfo.email;

                        if (isLogin)
                            MainFrm.GetInstance().BeginInvoke((MethodInvoker)(() => MainFrm.GetInstance().Login(s, true)));

                        return s;
                    }

                }
                catch (WebException webEx)
                {
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        var response = webEx.Response as HttpWebResponse;
                        if (response != null)
                        {
                            Console.WriteLine("HTTP: " + response.StatusCode);
                            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                            {
                                var result = sr.ReadToEnd();
                                errorMessage = result;
                                Console.WriteLine(result);
                            }
                        }
                    }
                    return null;
                }
                finally
                {
                    // Runs on success and failure alike, releasing the loopback listener after a
                    // login exchange; refresh calls never touch it.
                    if (isLogin && http != null)
                    {
                        http.Abort();
                        http = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GetToken() erorr :" + ex.Message);
                return null;
            }
        }
    }
}
