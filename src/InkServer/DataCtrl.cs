/*
 * Wraps the ink server's REST API with HttpWebRequest. It covers handles (create, read, update the
 * data pointer), per-handle data upload and download, and file storage: paged listing, upload and
 * download URLs, metadata and delete. Callers share one instance from GetInstance and call
 * SetAccessToken first, because most methods return null, false or -1 without sending anything
 * while the stored token is empty. Most methods build an https URL from InkConfig.serverURL plus a
 * path constant, send a Bearer header and read the reply through GetResponse, CheckResponse or
 * GetFileListRes. A failure shows up as a null, false or -1 return, and the details are left in
 * errorMessage and errorCode for GetLastError and GetLastErrorCode.
 */
using Agent.Models.InkServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Agent.InkServer
{
    class DataCtrl
    {
        /// <summary>
        /// Base path for handle resources; the handle id and sendDataEndPoint are appended to it,
        /// so handle 42's data lives at /inkstore/v1/handle/42/data.
        /// </summary>
        private const string handleEndpoint = "/inkstore/v1/handle";
        private const string sendDataEndPoint = "/data";
        /// <summary>
        /// Suffix placed after a storage file name, e.g. /storage/v1/file/a.dat/metadata.
        /// </summary>
        private const string storageMetaDataEndPoint = "/metadata";
        /// <summary>
        /// Base path for stored files; listing and upload URL requests use it bare, while per-file
        /// calls append "/" and the file name.
        /// </summary>
        private const string storageEndPoint = "/storage/v1/file";
        private const string authEndPoint = "/oauth";
        /// <summary>
        /// Starts empty, so every method guarded by string.IsNullOrEmpty(accessToken) refuses to
        /// send until SetAccessToken supplies a value.
        /// </summary>
        private string accessToken = "";

        /// <summary>
        /// Text of the most recent failure; nothing resets it on success, so after a later
        /// successful call it can still describe an earlier one.
        /// </summary>
        private string errorMessage = null;
        /// <summary>
        /// Only GetResponse and GetFileListRes write this, from the "status" field of an error
        /// body; the other failure paths leave the previous value.
        /// </summary>
        private int errorCode = 0;

        /// <summary>
        /// Lazily created by GetInstance; the public constructor can still make separate objects,
        /// each with its own token and error state.
        /// </summary>
        private static DataCtrl instance;

        public DataCtrl()
        {

        }

        /// <summary>
        /// Creates the shared object on the first call and returns that same object afterwards.
        /// </summary>
        public static DataCtrl GetInstance()
        {
            if (instance == null)
                instance = new DataCtrl();
            return instance;
        }

        /// <summary>
        /// Every token-guarded method reads this value on each call; passing null or "" makes them
        /// fail early again.
        /// </summary>
        public void SetAccessToken(string accessToken)
        {
            this.accessToken = accessToken;
        }

        /// <summary>
        /// Returns null until some request has failed.
        /// </summary>
        public string GetLastError()
        {
            return errorMessage;
        }

        public int GetLastErrorCode()
        {
            return errorCode;
        }

        /// <summary>
        /// Sends a GET to the handle endpoint with the given token, leaving the stored token
        /// untouched. The result is true when any success response arrives. On an HTTP error status
        /// it returns false and records the server's error text.
        /// </summary>
        public bool CheckToken(string accessTokenToCheck)
        {
            string url = "https://" + InkConfig.serverURL + handleEndpoint;
            System.Net.HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
            httpRequest.Method = "GET";
            httpRequest.ContentType = "application/json";
            httpRequest.Headers.Add("Authorization", "Bearer " + accessTokenToCheck);
            httpRequest.PreAuthenticate = true;
            return CheckResponse(httpRequest);
        }

        //핸들을 생성한다.
        public UserDatahandleRes CreateHandle(string accessToken)
        {
            // Uses the token argument rather than the stored field, so it works before
            // SetAccessToken; an empty argument returns null without a request.
            if (string.IsNullOrEmpty(accessToken))
                return null;

            string url = "https://" + InkConfig.serverURL + handleEndpoint;
            System.Net.HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/json";

            httpRequest.Headers.Add("Authorization", "Bearer " + accessToken);
            httpRequest.PreAuthenticate = true;
            
            // Sends the POST with no body. A null result means GetResponse caught a WebException
            // and already filled the error fields.
            string responseData = GetResponse(httpRequest);

            if (responseData == null)
                return null;

            UserDatahandleRes userDatahandleRes = JsonConvert.DeserializeObject<UserDatahandleRes>(responseData);
            return userDatahandleRes;

        }

        /// <summary>
        /// Unlike the other handle methods, there is no -1 check on the id; id 7 produces GET
        /// /inkstore/v1/handle/7.
        /// </summary>
        public UserDatahandleRes GetHandleData(int handle_id)
        {
            if (string.IsNullOrEmpty(accessToken))
                return null;

            string url = "https://" + InkConfig.serverURL + handleEndpoint + string.Format("/{0}", handle_id);
            System.Net.HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
            httpRequest.Method = "GET";
            httpRequest.ContentType = "application/json";
            httpRequest.Headers.Add("Authorization", "Bearer " + accessToken);
            httpRequest.PreAuthenticate = true;

            string responseData = GetResponse(httpRequest);

            if (responseData == null)
                return null;

            UserDatahandleRes userDatahandleRes = JsonConvert.DeserializeObject<UserDatahandleRes>(responseData);
            return userDatahandleRes;
        }

        /// <summary>
        /// Returns the handleId echoed by the server, or -1 for an empty token, a -1 input id or
        /// any failure. -1 is the "no handle" value both in and out.
        /// </summary>
        public int UpdateHandle(int handle_id, string dataPointer)
        {
            if (string.IsNullOrEmpty(accessToken))
                return -1;

            if (handle_id == -1)
                return -1;

            string url = "https://" + InkConfig.serverURL + handleEndpoint + "/" + handle_id;

            // Form body such as dataPointer=15, matching the application/x-www-form-urlencoded
            // content type.
            string postData = string.Format("dataPointer={0}", dataPointer);

            System.Net.HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
            httpRequest.Method = "PUT";
            httpRequest.ContentType = "application/x-www-form-urlencoded";
            httpRequest.Headers.Add("Authorization", "Bearer " + accessToken);

            byte[] data = Encoding.ASCII.GetBytes(postData);

            // ContentLength has to equal the byte count before GetRequestStream opens the body;
            // here that is the ASCII byte length of postData.
            httpRequest.ContentLength = data.Length;
            Stream newStream = httpRequest.GetRequestStream();

            newStream.Write(data, 0, data.Length);
            // Closing the stream finishes the body; it must happen before GetResponse sends the
            // request.
            newStream.Close();

            string responseData = GetResponse(httpRequest);

            if (responseData == null)
                return -1;

            UserDatahandleRes userDatahandleRes = JsonConvert.DeserializeObject<UserDatahandleRes>(responseData);
            // A reply whose handleId is -1 is treated like a failed request.
            if (userDatahandleRes.handleId != -1)
            {
                return userDatahandleRes.handleId;
            }

            return -1;

        }

        /// <summary>
        /// Success only requires that GetResponse returns; the body is not read. Only
        /// protocol-error replies update errorMessage. Other WebException statuses, such as
        /// timeouts or name resolution failures, return false and leave the error fields as they
        /// were.
        /// </summary>
        private bool CheckResponse(HttpWebRequest handleRequest)
        {
            try
            {
                var returnData = handleRequest.GetResponse();

                using (StreamReader sr = new StreamReader(returnData.GetResponseStream()))
                {
                    return true;
                }

            }
            catch (WebException webEx)
            {
                if (webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = webEx.Response as HttpWebResponse;
                    if (response != null)
                    {
                        using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                        {
                            string result = sr.ReadToEnd();
                            try
                            {
                                JObject ResultJson = JObject.Parse(result);

                                // The body's "error" field becomes the message; a body that isn't
                                // JSON gives the fixed fallback text instead.
                                errorMessage = (string)ResultJson["error"];
                            }
                            catch
                            {
                                errorMessage = "unknoen";
                            }

                        }

                    }
                }
                return false;
            }

        }

        /// <summary>
        /// POSTs the caller's data string as the JSON body to handle/{id}/data and deserializes the
        /// reply into UserDataUploadResList. It returns null for an empty token, a -1 id or an HTTP
        /// failure.
        /// </summary>
        public UserDataUploadResList UploadData(int handle_id, string data)
        {
            if (string.IsNullOrEmpty(accessToken))
                return null;

            if (handle_id == -1)
                return null;

            string url = "https://" + InkConfig.serverURL + handleEndpoint + "/" + handle_id + sendDataEndPoint;

            System.Net.HttpWebRequest dataRequest = (HttpWebRequest)WebRequest.Create(url);
            dataRequest.Method = "POST";
            dataRequest.ContentType = "application/json";
            dataRequest.Headers.Add("Authorization", "Bearer " + accessToken);

            // Disposing the writer flushes and closes the request stream, which has to happen
            // before GetResponse is called.
            using (var sw = new StreamWriter(dataRequest.GetRequestStream()))
            {
                sw.Write(data);
            }

            string responseData = GetResponse(dataRequest);

            if (responseData == null)
                return null;

            UserDataUploadResList uploadResList = JsonConvert.DeserializeObject<UserDataUploadResList>(responseData);

            return uploadResList;
        }

        /// <summary>
        /// GETs handle/{id}/data. A non-null dataPointer adds a query, so handle 3 with pointer
        /// "15" becomes .../handle/3/data?dataPointer=15. A null pointer leaves the query off,
        /// while "" still appends "?dataPointer=".
        /// </summary>
        public UserDataDownloadResList DownloadData(int handle_id, string dataPointer = null)
        {
            if (string.IsNullOrEmpty(accessToken))
                return null;

            if (handle_id == -1)
                return null;

            string url = "https://" + InkConfig.serverURL + handleEndpoint + "/" + handle_id + sendDataEndPoint;

            if (dataPointer != null)
                url += "?dataPointer=" + dataPointer;

            HttpWebRequest dataRequest = (HttpWebRequest)WebRequest.Create(url);
            dataRequest.Method = "GET";
            dataRequest.ContentType = "application/json";
            dataRequest.Headers.Add("Authorization", "Bearer " + accessToken);

            var responseData = GetResponse(dataRequest);

            if (responseData == null)
                return null;

            UserDataDownloadResList downloadResList = JsonConvert.DeserializeObject<UserDataDownloadResList>(responseData);

            return downloadResList;
        }

        /// <summary>
        /// Issues the same PUT form as UpdateHandle but with an int pointer and UTF-8 bytes. It
        /// returns true for any success reply without reading the body.
        /// </summary>
        public bool UpdateDataPointer(int newDataPointer, int handle_id)
        {
            if (string.IsNullOrEmpty(accessToken))
                return false;

            if (handle_id == -1)
                return false;

            string url = "https://" + InkConfig.serverURL + handleEndpoint + "/" + handle_id;

            HttpWebRequest handleRequest = (HttpWebRequest)WebRequest.Create(url);
            handleRequest.Method = "PUT";
            handleRequest.Headers.Add("Authorization", "Bearer " + accessToken);
            handleRequest.ContentType = "application/x-www-form-urlencoded";

            string postData = string.Format("dataPointer={0}", newDataPointer);
            byte[] data = Encoding.UTF8.GetBytes(postData);

            handleRequest.ContentLength = data.Length;
            Stream newStream = handleRequest.GetRequestStream();

            newStream.Write(data, 0, data.Length);
            newStream.Close();

            string responseData = GetResponse(handleRequest);

            if (responseData == null)
                return false;

            return true;
        }

        /// <summary>
        /// Returns every file name across all pages. A null or empty token fetches the first page,
        /// and GetFileListRes recurses through this method for each following page. If any page
        /// fails, the whole result is null.
        /// </summary>
        public List<string> GetFileList(string nextPageToken = "")
        {
            if (string.IsNullOrEmpty(accessToken))
                return null;

            string url = "https://" + InkConfig.serverURL + storageEndPoint;

            // The page token goes into the query string, so it is escaped with
            // Uri.EscapeDataString.
            if (nextPageToken != null && nextPageToken != "")
                url += "?nextPageToken=" + Uri.EscapeDataString(nextPageToken);

            System.Net.HttpWebRequest getFileListRequest = (HttpWebRequest)WebRequest.Create(url);
            getFileListRequest.Method = "GET";
            getFileListRequest.ContentType = "application/json";
            getFileListRequest.Headers.Add("Authorization", "Bearer " + accessToken);


            return GetFileListRes(getFileListRequest);
        }

        /// <summary>
        /// Reads one page, collects each element's fileName, then appends the names from later
        /// pages. For example, a first page with two names and a nextPageToken T, followed by a
        /// page for T with one name and no token, yields three names in server order.
        /// </summary>
        private List<string> GetFileListRes(HttpWebRequest request)
        {
            try
            {

                var returnData = request.GetResponse();

                using (StreamReader sr = new StreamReader(returnData.GetResponseStream()))
                {
                    string result = sr.ReadToEnd();

                    JObject resultJson = JObject.Parse(result);
                    List<string> fileList = new List<string>();

                    int totalElements = (int)resultJson["totalElements"];

                    // Each entry of resultElements must be a JSON object, because the foreach
                    // casts every item to JObject.
                    JArray resultElements = (JArray)resultJson["resultElements"];
                    foreach (JObject element in resultElements)
                    {
                        fileList.Add((string)element["fileName"]);
                    }

                    // A missing nextPageToken, or one set to JSON null (which casts to a null
                    // string), ends the recursion.
                    if (resultJson.TryGetValue("nextPageToken", out JToken nextPageToken) && (string)nextPageToken != null)
                    {
                        var nextPageFiles = GetFileList((string)nextPageToken);
                        // A failure on a later page discards the names already collected from
                        // earlier pages.
                        if (nextPageFiles == null)
                            return null;
                        fileList.AddRange(nextPageFiles);
                    }

                    return fileList;

                }
            }
            catch (WebException webEx)
            {
                // Records the error the same way GetResponse does, so GetLastErrorCode works for
                // listing failures too.
                if (webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = webEx.Response as HttpWebResponse;
                    if (response != null)
                    {
                        using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                        {
                            string result = sr.ReadToEnd();
                            JObject resultJson = null;
                            try
                            {
                                resultJson = JObject.Parse(result);
                                errorMessage = (string)resultJson["error"];
                            }
                            catch
                            {
                                errorMessage = "unknoen";
                            }
                            try
                            {
                                // When the body isn't JSON, resultJson is still null. When it has
                                // no numeric "status", the cast throws. In both cases the catch
                                // sets errorCode to 99999.
                                errorCode = (int)resultJson["status"];
                            }
                            catch
                            {
                                errorCode = 99999;
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// POSTs fileName and mimeType as an escaped form, e.g. "my file.txt" becomes
        /// fileName=my%20file.txt. It returns the reply's requestUri string, or null for an empty
        /// token, an HTTP failure or a reply without that field.
        /// </summary>
        public string GetUploadUrl(string filename, string mimeType)
        {
            if (string.IsNullOrEmpty(accessToken))
                return null;

            string url = "https://" + InkConfig.serverURL + storageEndPoint;

            HttpWebRequest urlRequest = (HttpWebRequest)WebRequest.Create(url);
            urlRequest.Headers.Add("Authorization", "Bearer " + accessToken);
            urlRequest.ContentType = "application/x-www-form-urlencoded";

            string postData = "fileName=" + Uri.EscapeDataString(filename) + "&mimeType=" + Uri.EscapeDataString(mimeType);
            byte[] data = Encoding.UTF8.GetBytes(postData);

            // The method has to be POST before GetRequestStream, because HttpWebRequest refuses a
            // request body for GET.
            urlRequest.Method = "POST";

            urlRequest.ContentLength = data.Length;
            Stream newStream = urlRequest.GetRequestStream();

            newStream.Write(data, 0, data.Length);
            newStream.Close();

            string responseData = GetResponse(urlRequest);

            if (responseData == null)
                return null;

            JObject resultJson = JObject.Parse(responseData);

            // A missing requestUri returns null here; a present one that is JSON null also ends up
            // as a null string after the cast.
            if (!resultJson.TryGetValue("requestUri", out JToken uri))
                return null;

            return (string)uri;

        }

        /// <summary>
        /// The file name is appended to the path unescaped, so it must already be valid inside a
        /// URL path. The method returns the reply's requestUri, or null.
        /// </summary>
        public string GetDownloadUrl(string filename)
        {
            if (string.IsNullOrEmpty(accessToken))
                return null;

            string url = "https://" + InkConfig.serverURL + storageEndPoint + "/" + filename;

            HttpWebRequest urlRequest = (HttpWebRequest)WebRequest.Create(url);
            urlRequest.Headers.Add("Authorization", "Bearer " + accessToken);
            urlRequest.Method = "GET";


            string responseData = GetResponse(urlRequest);

            if (responseData == null)
                return null;

            JObject resultJson = JObject.Parse(responseData);

            if (!resultJson.TryGetValue("requestUri", out JToken uri))
                return null;

            return (string)uri;
        }

        /// <summary>
        /// PUTs the local file at path filename to uri with WebClient, sending the stored token and
        /// mimeType as headers. On an HTTP error status the raw reply body, not a parsed field,
        /// becomes errorMessage, and errorCode is left unchanged.
        /// </summary>
        public bool UploadFile(string uri, string filename, string mimeType)
        {
            if (string.IsNullOrEmpty(accessToken))
                return false;

            using (WebClient wc = new WebClient())
            {
                try
                {
                    wc.Headers.Add("Authorization", "Bearer " + accessToken);
                    wc.Headers.Add("Content-Type", mimeType);

                    wc.UploadFile(uri, "PUT", filename);
                    return true;
                }
                catch (WebException webEx)
                {
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        var response = webEx.Response as HttpWebResponse;
                        if (response != null)
                        {
                            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                            {
                                var result = sr.ReadToEnd();
                                errorMessage = result;
                            }
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// PUTs a JSON metadata object to storage/{filename}/metadata. An empty pages value sends
        /// the plain content type with pages set to the string "[]". Otherwise it sends the
        /// related=stroke content type with pages as given. Both forms add endTime.
        /// </summary>
        public bool UploadMetaData(string filename, long time, string pages = "")
        {
            if (string.IsNullOrEmpty(accessToken))
                return false;

            string url = "https://" + InkConfig.serverURL + storageEndPoint + "/" + filename + storageMetaDataEndPoint;

            System.Net.HttpWebRequest putRequest = (HttpWebRequest)WebRequest.Create(url);
            putRequest.Method = "PUT";
            putRequest.Headers.Add("Authorization", "Bearer " + accessToken);
            putRequest.ContentType = "application/json";

            JObject postData = new JObject();

            if (string.IsNullOrEmpty(pages))
            {
                postData.Add("contentType", "audio/vnd.melrovex.voice+m4a");
                postData.Add("pages", "[]");
            }
            else
            {
                postData.Add("contentType", "audio/vnd.melrovex.voice+m4a; related=stroke");
                postData.Add("pages", pages ?? "");
            }
            // The time is sent as a JSON string, e.g. 1500 becomes "endTime":"1500".
            postData.Add("endTime", time.ToString());

            // JObject.ToString() produces indented JSON; ContentLength is then set from its UTF-8
            // byte count.
            byte[] data = Encoding.UTF8.GetBytes(postData.ToString());

            putRequest.ContentLength = data.Length;
            Stream newStream = putRequest.GetRequestStream();

            newStream.Write(data, 0, data.Length);
            newStream.Close();

            var responseData = GetResponse(putRequest);

            if (responseData == null)
                return false;

            return true;
        }

        /// <summary>
        /// Saves the content at url into fullpath with WebClient. A stored token is required, but
        /// no Authorization header is added here, so url is fetched exactly as given. On an HTTP
        /// error status the raw body becomes errorMessage.
        /// </summary>
        public bool DownloadFile(string url, string fullpath)
        {
            if (url == null || url == "")
                return false;

            if (string.IsNullOrEmpty(accessToken))
                return false;

            using (WebClient wc = new WebClient())
            {
                try
                {
                    wc.DownloadFile(
                        // Param1 = Link of file
                        url,
                        // Param2 = Path to save
                        fullpath
                    );
                    return true;
                }
                catch (WebException webEx)
                {
                    if (webEx.Status == WebExceptionStatus.ProtocolError)
                    {
                        var response = webEx.Response as HttpWebResponse;
                        if (response != null)
                        {
                            using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                            {
                                var result = sr.ReadToEnd();
                                errorMessage = result;
                            }
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends DELETE for storage/{filename} with the name unescaped; any success reply counts as
        /// deleted.
        /// </summary>
        public bool DeleteFile(string filename)
        {
            if (string.IsNullOrEmpty(accessToken))
                return false;

            string url = "https://" + InkConfig.serverURL + storageEndPoint + "/" + filename;

            System.Net.HttpWebRequest deleteRequest = (HttpWebRequest)WebRequest.Create(url);
            deleteRequest.Method = "DELETE";
            deleteRequest.ContentType = "application/json";
            deleteRequest.Headers.Add("Authorization", "Bearer " + accessToken);

            var responseData = GetResponse(deleteRequest);

            if (responseData == null)
                return false;

            return true;
        }

        /// <summary>
        /// Common reader for most requests: it returns the full body on success and null on any
        /// WebException. Exceptions of other types propagate to the caller.
        /// </summary>
        private string GetResponse(HttpWebRequest request)
        {
            try
            { 
                // HttpWebRequest.GetResponse throws a WebException with ProtocolError for 4xx and
                // 5xx statuses, which is why error bodies are read in the catch block.
                var returnData = request.GetResponse();

                using (StreamReader sr = new StreamReader(returnData.GetResponseStream()))
                {
                    string result = sr.ReadToEnd();

                    return result;

                }
            }
            catch (WebException webEx)
            {

                // Only protocol errors carry a response body; timeouts or connection failures
                // return null without touching errorMessage or errorCode.
                if (webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = webEx.Response as HttpWebResponse;
                    if (response != null)
                    {
                        using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                        {
                            string result = sr.ReadToEnd();
                            JObject resultJson = null;
                            try
                            {
                                resultJson = JObject.Parse(result);
                                errorMessage = (string)resultJson["error"];
                            }
                            catch
                            {
                                errorMessage = "unknoen";
                            }
                            try
                            {
                                errorCode = (int)resultJson["status"];
                            }
                            catch
                            {
                                errorCode = 99999;
                            }
                        }

                    }
                }
                return null;
            }
        }
    }
}
