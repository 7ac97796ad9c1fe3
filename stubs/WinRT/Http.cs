// Stand-in for the WinRT namespaces Windows.Web.Http and Windows.Web.Http.Headers (not available
// under Mono): the HTTP client, response, content and user-agent header the program uses,
// handing on to System.Net.Http.
using System;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.Web.Http.Headers;

namespace Windows.Web.Http
{
    public sealed class HttpClient : IDisposable
    {
        private readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();

        public HttpClient()
        {
            DefaultRequestHeaders = new HttpRequestHeaderCollection(client.DefaultRequestHeaders);
        }

        public HttpRequestHeaderCollection DefaultRequestHeaders { get; }

        public async Task<HttpResponseMessage> GetAsync(Uri uri)
        {
            return new HttpResponseMessage(await client.GetAsync(uri).ConfigureAwait(false));
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }

    public sealed class HttpResponseMessage : IDisposable
    {
        private readonly System.Net.Http.HttpResponseMessage response;

        internal HttpResponseMessage(System.Net.Http.HttpResponseMessage response)
        {
            this.response = response;
            Content = new HttpContent(response.Content);
        }

        public IHttpContent Content { get; }

        public HttpResponseMessage EnsureSuccessStatusCode()
        {
            response.EnsureSuccessStatusCode();
            return this;
        }

        public void Dispose()
        {
            response.Dispose();
        }
    }

    public interface IHttpContent
    {
        Task<IBuffer> ReadAsBufferAsync();
    }

    internal sealed class HttpContent : IHttpContent
    {
        private readonly System.Net.Http.HttpContent content;

        internal HttpContent(System.Net.Http.HttpContent content)
        {
            this.content = content;
        }

        public async Task<IBuffer> ReadAsBufferAsync()
        {
            return new ByteBuffer(await content.ReadAsByteArrayAsync().ConfigureAwait(false));
        }
    }
}

namespace Windows.Web.Http.Headers
{
    public sealed class HttpRequestHeaderCollection
    {
        internal HttpRequestHeaderCollection(System.Net.Http.Headers.HttpRequestHeaders headers)
        {
            UserAgent = new HttpProductInfoHeaderValueCollection(headers.UserAgent);
        }

        public HttpProductInfoHeaderValueCollection UserAgent { get; }
    }

    public sealed class HttpProductInfoHeaderValueCollection
    {
        private readonly System.Net.Http.Headers.HttpHeaderValueCollection<System.Net.Http.Headers.ProductInfoHeaderValue> values;

        internal HttpProductInfoHeaderValueCollection(System.Net.Http.Headers.HttpHeaderValueCollection<System.Net.Http.Headers.ProductInfoHeaderValue> values)
        {
            this.values = values;
        }

        public bool TryParseAdd(string input)
        {
            return values.TryParseAdd(input);
        }
    }
}
