/*
 * Makes HttpWebRequest subclassable and plugs subclasses into WebRequest.Create. HttpWebRequest's
 * usual constructor is not accessible, so the public constructors go through its serialization
 * constructor with a SerializationInfo filled with default settings, then set the private URI
 * field by reflection. UseForUriPrefix registers a creator that builds the chosen subclass for
 * every URL with a given prefix.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Net.Security;

namespace Tallerel.Net
{
    public class InheritableHttpWebRequest : HttpWebRequest
    {
        static readonly Dictionary<string, Type> RegisteredPrefixes = new Dictionary<string, Type>();

        public static void UseForUriPrefix<T>(string prefix)
            where T : InheritableHttpWebRequest
        {
            // Registration is idempotent per type: repeating a prefix with the same T does
            // nothing, while a different T for a registered prefix throws.
            lock (RegisteredPrefixes)
            {
                var ok = true;
                Type expectedType;
                if (!RegisteredPrefixes.TryGetValue(prefix, out expectedType))
                {
                    RegisteredPrefixes[prefix] = typeof(T);
                    ok = RegisterPrefix(prefix, new InheritableHttpWebRequestCreator<T>());
                }
                else if (expectedType != typeof(T))
                {
                    ok = false;
                }

                if (!ok)
                {
                    throw new InvalidOperationException("The prefix is already registered with a different HttpWebRequest!");
                }
            }
        }

        public InheritableHttpWebRequest(string uri)
            : this(new Uri(uri))
        {

        }

        public InheritableHttpWebRequest(Uri uri)
            : base(CreateSerializationInfoFor(uri), new StreamingContext())
        {
            typeof(HttpWebRequest).GetField("_Uri", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, uri);
            // Delegation impersonation lets the server use the caller's Windows identity on
            // further hops, with mutual authentication requested.
            ImpersonationLevel = TokenImpersonationLevel.Delegation;
            AuthenticationLevel = AuthenticationLevel.MutualAuthRequested;
        }

        /// <summary>
        /// The values mirror the framework's usual HttpWebRequest defaults, such as a 100000 ms
        /// (100 s) Timeout, a 300000 ms (5 min) ReadWriteTimeout, 50 redirections and ContentLength
        /// -1 for unset; the proxy is read from WebRequest's internal default proxy.
        /// </summary>
        static SerializationInfo CreateSerializationInfoFor(Uri uri)
        {
            var info = new SerializationInfo(typeof(InheritableHttpWebRequest), new FormatterConverter());

            info.AddValue("_HttpRequestHeaders", new WebHeaderCollection(), typeof(WebHeaderCollection));
            info.AddValue("_Proxy", typeof(WebRequest).GetProperty("InternalDefaultWebProxy", BindingFlags.Static | BindingFlags.NonPublic).GetValue(typeof(WebRequest), null), typeof(IWebProxy));
            info.AddValue("_KeepAlive", true);
            info.AddValue("_Pipelined", true);
            info.AddValue("_AllowAutoRedirect", true);
            info.AddValue("_AllowWriteStreamBuffering", true);
            info.AddValue("_HttpWriteMode", 0);
            info.AddValue("_MaximumAllowedRedirections", 50);
            info.AddValue("_AutoRedirects", 0);
            info.AddValue("_Timeout", 100000);
            info.AddValue("_ReadWriteTimeout", 300000);
            info.AddValue("_MaximumResponseHeadersLength", 64);
            info.AddValue("_ContentLength", -1);
            info.AddValue("_MediaType", null);
            info.AddValue("_OriginVerb", "GET");
            info.AddValue("_ConnectionGroupName", null);
            info.AddValue("_Version", new Version(1, 1), typeof(Version));
            info.AddValue("_OriginUri", uri, typeof(Uri));

            return info;
        }

        class InheritableHttpWebRequestCreator<T> : IWebRequestCreate where T : InheritableHttpWebRequest
        {
            WebRequest IWebRequestCreate.Create(Uri uri)
            {
                // Activator looks for a public constructor taking a Uri, so each registered type
                // needs one.
                return (WebRequest)Activator.CreateInstance(typeof(T), uri);
            }
        }
    }
}
