/*
 * Fetches notebook attribute records from a note server, with a JSON file bundled with the app as
 * fallback. Each public GetNoteList builds a query URL with TryGetUrl, downloads it through
 * GetHttpClient, and parses the "attributes" array into NoteBook objects. When that yields null or
 * an empty list, it reads the bundled default file instead. Network and parse errors are swallowed
 * at each level and show up only as null or a shorter list.
 */
using Agent.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace BrareNor.Util
{
    public class NoteServerChecker
    {
        readonly int DEVELOPER_MODE = 0; // assign 1 to see test noteserver
        readonly string NOTESERVER_URL = "http://notebook-server.example/v1/notebooks/attributes";
        readonly string WINDOWS_PLATFORM = "device=android";
        readonly string DEVELOPMENT = "development=true";
        readonly string OWNER = "owner_id=";
        readonly string SECTION = "section_id=";
        readonly string NOTE = "note_id=";
        readonly string ISLORSAZA = "can_msk=";
        /// <summary>
        /// TryGetUrl appends the time straight after this text, giving for example
        /// "updated&gt;1500".
        /// </summary>
        readonly string UPDATED = "updated>";
        readonly string DEFAULT_NOTE_JSON = "ms-appx:///Assets/Notebooks/default.json";
        public NoteServerChecker()
        {
        }

        /// <summary>
        /// Returns null only when no URL can be formed; a failed or empty response falls back to
        /// the default file, filtered by the same section, owner and note.
        /// </summary>
        public async Task<List<NoteBook>> GetNoteList(bool? isEvvovex = false, int? section = null, int? owner = null, int? note = null)
        {
            if (!TryGetUrl(isEvvovex, section, owner, note, out System.Uri uri))
                return null;
            List<NoteBook> noteBooks = await GetNoteList(uri);

            // A null result from a failed request and an empty list both trigger the fallback.
            if (noteBooks == null || noteBooks.Count <= 0)
            {
                noteBooks = await GetNoteListFromDefaultJson(isEvvovex, section, owner, note);
            }
            return noteBooks;
        }

        public async Task<List<NoteBook>> GetNoteList(long lastUpdatedTime)
        {
            if (!TryGetUrl(lastUpdatedTime, out System.Uri uri))
                return null;
            List<NoteBook> noteBooks = await GetNoteList(uri);
            if (noteBooks == null || noteBooks.Count <= 0)
            {
                // The fallback is unfiltered, because the default file is not selected by update
                // time.
                noteBooks = await GetNoteListFromDefaultJson();
            }
            return noteBooks;
        }
        /// <summary>
        /// Read or parse failures are swallowed, leaving whatever NoteBooks were added before the
        /// error, possibly none. Filtering happens only when section, owner and note are all given;
        /// isEvvovex is not used for filtering.
        /// </summary>
        async Task<List<NoteBook>> GetNoteListFromDefaultJson(bool? isEvvovex = false, int? section = null, int? owner = null, int? note = null)
        {
            List<NoteBook> noteBooks = new List<NoteBook>();
            try
            {
                StorageFile file = await StorageFile.GetFileFromApplicationUriAsync(new System.Uri(DEFAULT_NOTE_JSON));
                String jsonString = await FileIO.ReadTextAsync(file);

                JsonObject jsonObject = JsonObject.Parse(jsonString);
                JsonArray jsonArray = jsonObject.GetNamedArray("attributes");
                foreach (var item in jsonArray)
                {
                    noteBooks.Add(new NoteBook(item.GetObject()));
                }
            }
            catch
            {
            }
            if (section != null && owner != null && note != null)
            {
                return noteBooks.Where(n => n.Section == section && n.Owner == owner && n.Note == note).ToList();
            }
            else
            {
                return noteBooks;
            }
        }

        /// <summary>
        /// Returns null when the request throws or yields empty text, which sends callers to the
        /// fallback; once text arrives, a parse error returns the NoteBooks read so far rather than
        /// null.
        /// </summary>
        async Task<List<NoteBook>> GetNoteList(System.Uri uri)
        {
            string json;
            List<NoteBook> noteBooks;
            try
            {
                json = await GetHttpClient(uri);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            if (string.IsNullOrEmpty(json))
                return null;
            noteBooks = new List<NoteBook>();
            try
            {
                JsonObject jsonObject = JsonObject.Parse(json);
                JsonArray jsonArray = jsonObject.GetNamedArray("attributes");
                foreach (var item in jsonArray)
                {
                    noteBooks.Add(new NoteBook(item.GetObject()));
                }
            }
            catch (Exception) { }
            return noteBooks;
        }


        /// <summary>
        /// Returns the body as UTF-8 text, or null on a non-success status or any exception inside
        /// the try; exceptions from the header checks propagate, and GetNoteList(Uri) catches them.
        /// </summary>
        async Task<string> GetHttpClient(System.Uri uri)
        {
            using HttpClient httpClient = new HttpClient();
            HttpRequestHeaderCollection headers = httpClient.DefaultRequestHeaders;
            // Two user-agent values are added in turn, and the request carries both.
            string header = "ie";
            if (!headers.UserAgent.TryParseAdd(header))
            {
                throw new Exception("Invalid header value: " + header);
            }

            header = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.2; WOW64; Trident/6.0)";
            if (!headers.UserAgent.TryParseAdd(header))
            {
                throw new Exception("Invalid header value: " + header);
            }

            try
            {
                using HttpResponseMessage response = await httpClient.GetAsync(uri);
                // A non-success status throws here, and the catch below turns it into null.
                response.EnsureSuccessStatusCode();

                // turn the response stream into a string
                var buffer = await response.Content.ReadAsBufferAsync();
                // Copies the WinRT buffer into a managed array so Encoding can decode it.
                var bytes = new byte[buffer.Length];
                using (DataReader dataReader = DataReader.FromBuffer(buffer))
                {
                    dataReader.ReadBytes(bytes);
                }
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Starts from the base URL with the device parameter and appends each non-null filter as
        /// "&amp;name=value"; section 3 with owner 7 gives
        /// "...?device=android&amp;section_id=3&amp;owner_id=7".
        /// </summary>
        private bool TryGetUrl(bool? isLorsaza, int? section, int? owner, int? note, out System.Uri uri)
        {
            string url = NOTESERVER_URL + "?" + WINDOWS_PLATFORM;
            if (this.DEVELOPER_MODE == 1)
            {
                url += "&" + DEVELOPMENT;
            }
            if (section != null)
            {
                url += "&" + SECTION + section.ToString();
            }
            if (owner != null)
            {
                url += "&" + OWNER + owner.ToString();
            }
            if (note != null)
            {
                url += "&" + NOTE + note.ToString();
            }
            if (isLorsaza != null)
            {
                // bool.ToString yields "True" or "False", with a capital first letter.
                url += "&" + ISLORSAZA + isLorsaza.ToString();
            }
            // TryCreate reports a malformed URL as false rather than throwing, so callers can
            // return null.
            return System.Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri);
        }

        /// <summary>
        /// Same prefix and development flag, followed only by the update-time condition.
        /// </summary>
        private bool TryGetUrl(long lastTime, out System.Uri uri)
        {
            string url = NOTESERVER_URL + "?" + WINDOWS_PLATFORM;
            if (this.DEVELOPER_MODE == 1)
            {
                url += "&" + DEVELOPMENT;
            }
            url += "&" + UPDATED + lastTime.ToString();
            return System.Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri);
        }
    }
}
