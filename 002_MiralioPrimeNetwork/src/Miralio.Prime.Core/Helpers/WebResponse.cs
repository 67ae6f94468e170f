using Newtonsoft.Json.Linq;
using System.Dynamic;
using System.Net;

namespace Miralio.Prime.Core.Helpers
{
    /// <summary>
    /// Response of a web request
    /// </summary>
    public class WebResponse
    {
        /// <summary>
        /// Get/Set the body
        /// </summary>
        public string Response { get; set; }

        /// <summary>
        /// Get/Set the status
        /// </summary>
        public HttpStatusCode ResponseStatus { get; set; }

        /// <summary>
        /// Get/Set the status code
        /// </summary>
        public int ResponseCode { get; set; }

        /// <summary>
        /// Get/Set the parsed JSON, converted to the type it is cast to
        /// </summary>
        public dynamic Data { get; set; }
    }

    /// <summary>
    /// Parsed JSON that converts to the type it is cast to
    /// </summary>
    internal class JsonData : DynamicObject
    {
        private readonly JToken _token;

        public JsonData(JToken token)
        {
            _token = token;
        }

        /// <summary>
        /// Convert the JSON to the cast's type
        /// </summary>
        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = _token.ToObject(binder.Type);
            return true;
        }
    }
}
