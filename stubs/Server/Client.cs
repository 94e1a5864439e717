// Stand-in for the generated web-service client runtime (IO.Swagger.Client; servers not available): ApiClient wraps RestSharp's RestClient, requests are answered in-process by ServerStore.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;

namespace IO.Swagger.Client
{
    public class ApiClient
    {
        public ApiClient(string basePath)
        {
            RestClient = new RestClient(basePath);
        }

        public RestClient RestClient { get; set; }

        public Dictionary<string, string> DefaultHeader { get; } = new Dictionary<string, string>();

        public object Deserialize(string content, Type type)
        {
            return JsonConvert.DeserializeObject(content, type, ServerStore.Settings);
        }

        /// <summary>Header value read on the request's thread; null when absent.</summary>
        internal string Header(string name)
        {
            lock (DefaultHeader)
            {
                string value;
                return DefaultHeader.TryGetValue(name, out value) ? value : null;
            }
        }
    }

    public class ApiException : Exception
    {
        public ApiException(int errorCode, string message, object errorContent = null) : base(message)
        {
            ErrorCode = errorCode;
            ErrorContent = errorContent;
        }

        public int ErrorCode { get; set; }
        public object ErrorContent { get; private set; }
    }

    public static class Configuration
    {
        public static string DateTimeFormat = "o";
    }
}

namespace IO.Swagger.Api
{
    // The game imports this namespace without using anything from it.
    internal static class NamespaceMarker { }
}

namespace Com.Pelnerix.Dofuspets.Swagger.Client
{
    // The game imports this namespace; ApiClient, ApiException and Configuration live in IO.Swagger.Client only.
    internal static class NamespaceMarker { }
}
