/*
 * Lets subclasses rewrite request and response bodies as text. With a request transformer, writes
 * go to an in-memory RequestStream; GetResponse then reads that text, transforms it and sends the
 * result. With a response transformer, the body is decompressed, transformed, re-encoded with the
 * same Content-Encoding and swapped into the response by reflection, so callers read the altered
 * body as if the server had sent it.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace Tallerel.Net
{
    public class InterceptableHttpWebRequest : InheritableHttpWebRequest
    {
        RequestStream _requestStream;

        readonly IHttpWebRequestTransformer _requestTransformer;
        readonly IHttpWebResponseTransformer _responseTransformer;

        protected InterceptableHttpWebRequest(Uri uri) : this(uri, null, null)
        {
        }

        protected InterceptableHttpWebRequest(Uri uri, IHttpWebRequestTransformer requestTransformer) : this(uri, requestTransformer, null)
        {
        }

        protected InterceptableHttpWebRequest(Uri uri, IHttpWebResponseTransformer responseTransformer) : this(uri, null, responseTransformer)
        {
        }

        protected InterceptableHttpWebRequest(Uri uri, IHttpWebRequestTransformer requestTransformer, IHttpWebResponseTransformer responseTransformer) : base(uri)
        {
            _requestTransformer = requestTransformer;
            _responseTransformer = responseTransformer;
        }

        public override Stream GetRequestStream()
        {
            if (_requestTransformer == null)
            {
                return base.GetRequestStream();
            }
            // The buffer is kept in _requestStream so GetResponse can read it after the caller has
            // closed it.
            return _requestStream = new RequestStream();
        }

        public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
        {
            if (_requestTransformer == null)
            {
                return base.BeginGetRequestStream(callback, state);
            }

            // No network stream is needed, so a no-op delegate is invoked asynchronously just to
            // produce an IAsyncResult and fire the callback; EndGetRequestStream then hands out
            // the buffer.
            Func<object> inline = () => null;
            return inline.BeginInvoke(callback, state);
        }

        public override Stream EndGetRequestStream(IAsyncResult asyncResult)
        {
            if (_requestTransformer == null)
            {
                return base.EndGetRequestStream(asyncResult);
            }
            return GetRequestStream();
        }

        public override WebResponse GetResponse()
        {
            // A request whose stream was never asked for, such as a GET, has no body to transform.
            if (_requestTransformer != null && _requestStream != null)
            {
                var reader = new StreamReader(_requestStream);
                var requestContent = _requestTransformer.TransformRequest(this, reader.ReadToEnd());
                _requestStream = new RequestStream(Encoding.UTF8.GetBytes(requestContent));
                // ContentLength is set from the transformed bytes before the real stream is
                // opened, since it may differ from what the caller wrote, e.g. 10 bytes written
                // and 14 returned.
                ContentLength = _requestStream.Length;

                using (var baseStream = base.GetRequestStream())
                {
                    _requestStream.CopyTo(baseStream);
                }
            }

            var response = (HttpWebResponse) base.GetResponse();

            if (_responseTransformer == null)
            {
                return response;
            }

            // The body is read through the stream matching Content-Encoding and decoded as UTF-8
            // before the transformer sees it.
            string responseContent = null;
            var responseStream = response.GetResponseStream();
            if (response.ContentEncoding.ToLower().Contains("gzip"))
            {
                responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
            }
            else if (response.ContentEncoding.ToLower().Contains("deflate"))
            {
                responseStream = new DeflateStream(responseStream, CompressionMode.Decompress);
            }

            using (var responseReader = new StreamReader(responseStream, Encoding.UTF8))
            {
                responseContent = responseReader.ReadToEnd();
            }

            responseContent = _responseTransformer.TransformResponse(response, responseContent);
            var contentStream = new MemoryStream(Encoding.UTF8.GetBytes(responseContent));
            MemoryStream encodedStream = new MemoryStream();
            // The transformed text is compressed again with the same encoding, so the
            // Content-Encoding header still matches the body.
            if(response.ContentEncoding.ToLower().Contains("gzip"))
            {
                using (var gzip = new GZipStream(encodedStream,CompressionMode.Compress))
                {
                    contentStream.CopyTo(gzip);
                }
            }
            else if(response.ContentEncoding.ToLower().Contains("deflate"))
            {
                using (var deflate = new DeflateStream(encodedStream, CompressionMode.Compress))
                {
                    contentStream.CopyTo(deflate);
                }
            }
            else
            {
                encodedStream = contentStream;
            }

            // ToArray still works after the compressor's disposal has closed encodedStream, and a
            // new MemoryStream gives the response an open stream positioned at zero.
            var stream = new MemoryStream(encodedStream.ToArray());
            typeof(HttpWebResponse).GetField("m_ConnectStream", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(response, stream);
            // A length of -1 means the server sent none, so only a known length is replaced with
            // the new byte count.
            if (response.ContentLength != -1)
            {
                typeof(HttpWebResponse).GetField("m_ContentLength", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(response, stream.Length);
            }
            return response;
        }

        class RequestStream : MemoryStream
        {
            public RequestStream()
            {
            }

            public RequestStream(byte[] buffer)
                : base(buffer)
            {
            }

            /// <summary>
            /// Disposal only rewinds, so closing the stream, as HttpClient.Post does, leaves its
            /// bytes readable from the start.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                Position = 0;
            }
        }
    }
}
