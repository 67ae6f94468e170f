using Miralio.Prime.Core.Enumerations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Miralio.Prime.Core.Helpers
{
    /// <summary>
    /// Sends web requests that answer JSON
    /// </summary>
    public static class WebRequestHelper
    {
        internal static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Send a request, a GET's parameters as its query and a POST's as a JSON body
        /// </summary>
        public static async Task<WebResponse> JsonRequest(string url, WebRequestMethod method, IDictionary<string, string> headers, IDictionary<string, object> parameters)
        {
            // leave out the parameters that have no value
            var values = (parameters ?? new Dictionary<string, object>()).Where(x => x.Value != null).ToDictionary(x => x.Key, x => x.Value);

            // build the request
            var request = new HttpRequestMessage(new HttpMethod(method.ToString()), url);
            if (method == WebRequestMethod.GET)
            {
                request.RequestUri = new Uri(url + "?" + string.Join("&", values.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value.ToString()))));
            }
            else
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(values), Encoding.UTF8, "application/json");
            }

            // add the headers
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                request.Headers.Add(header.Key, header.Value);
            }

            // send the request and read the response
            using (var response = await Client.SendAsync(request))
            {
                var body = await response.Content.ReadAsStringAsync();
                return new WebResponse
                {
                    Response = body,
                    ResponseStatus = response.StatusCode,
                    ResponseCode = (int)response.StatusCode,
                    Data = new JsonData(JToken.Parse(body))
                };
            }
        }
    }
}
