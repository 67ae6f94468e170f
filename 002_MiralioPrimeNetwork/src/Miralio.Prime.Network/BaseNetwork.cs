using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Linq;

using Miralio.Prime.Core.Helpers;
using Miralio.Prime.Core.Providers;
using Miralio.Prime.Core.INetwork;
using Miralio.Prime.Core.Enumerations;
using Miralio.Prime.Core.Models;

namespace Miralio.Prime.Network
{
    #region Base Network

    /// <summary>
    /// Each request stores its arguments and its response in the instance fields, so the APIHttp*
    /// properties describe only the latest request made through this instance.
    /// </summary>
    abstract class BaseNetwork : IBaseNetwork
    {

        #region Variables

        private IDictionary<string, object> _requestParameters;
        private IDictionary<string, string> _requestHeaders;
        private string _url;
        private string _httpResponse;
        private string _httpMethod;
        private string _responseStatus;
        private int _responseCode;
        private int _errorCode;
        private string _errorMessage;

        #endregion

        #region Properties

        /// <summary>
        /// Get success code
        /// </summary>
        public virtual int SuccessCode { get { return 0; } }

        /// <summary>
        /// Get/Set Request parameters
        /// </summary>
        public IDictionary<string, object> RequestParameters { get { return _requestParameters; } set { _requestParameters = value; } }

        /// <summary>
        /// Get/Set Request headers
        /// </summary>
        public IDictionary<string, string> RequestHeaders { get { return _requestHeaders; } set { _requestHeaders = value; } }

        /// <summary>
        /// Get/Set API url
        /// </summary>
        public String APIUrl { get { return _url; } set { _url = value; } }

        /// <summary>
        /// Get API endpoint
        /// </summary>
        public string APIEndPoint { get { return _url; } }

        /// <summary>
        /// Get/Set http response of the request
        /// </summary>
        public String APIHttpResponse { get { return _httpResponse; } set { _httpResponse = value; } }

        /// <summary>
        /// Get/Set http method of the request
        /// </summary>
        public String APIHttpMethod { get { return _httpMethod; } set { _httpMethod = value; } }

        /// <summary>
        /// Get/Set response status of the request
        /// </summary>
        public String APIHttpResponseStatus { get { return _responseStatus; } set { _responseStatus = value; } }

        /// <summary>
        /// Get/Set response code of the request
        /// </summary>
        public int APIHttpResponseCode { get { return _responseCode; } set { _responseCode = value; } }

        /// <summary>
        /// Get/Set error code of the request
        /// </summary>
        public int APIErrorCode { get { return _errorCode; } set { _errorCode = value; } }

        /// <summary>
        /// Get/Set error message of the request
        /// </summary>
        public String APIErrorMessage { get { return _errorMessage; } set { _errorMessage = value; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// Send post request
        /// </summary>
        protected virtual async Task<T> Post<T>(String url, IDictionary<string, object> parameters = null, IDictionary<string, string> headers = null)
        {
            // initialize the request
            Init(url, parameters, headers);

            // make a request
            return await Request<T>(WebRequestMethod.POST);
        }

        /// <summary>
        /// Send get request
        /// </summary>
        protected virtual async Task<T> Get<T>(String url, IDictionary<string, object> parameters = null, IDictionary<string, string> headers = null)
        {
            // initialize the request
            Init(url, parameters, headers);

            // make a request
            return await Request<T>(WebRequestMethod.GET);
        }

        /// <summary>
        /// Send get request to a method of the API
        /// </summary>
        protected virtual async Task<T> GetAsync<T>(int method, int version, IDictionary<string, string> headers, List<QueryParam> query)
        {
            // the query as the request's parameters
            var parameters = query.ToDictionary(x => x.Name, x => (object)x.Value);

            // make a request
            return await Get<T>(Links.BaseUri + "/api/" + method + "/" + version, parameters, headers);
        }

        /// <summary>
        /// Get file
        /// </summary>
        protected virtual async Task<Stream> GetFileStream(String url, IDictionary<string, string> headers = null)
        {
            // set the filepath
            var filePath = url;

            var uri = new Uri(Links.BaseUri + @"/Downloads/Link/linuxopenvpn/" + filePath);

            // get the stream
            var response = await FileProvider.GetFileStreamAndSaveToAsyncMemory(uri);

            // reset the stream position
            response.Position = 0;

            // return the updated response
            return response;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize the request
        /// </summary>
        private void Init(string url, IDictionary<string, object> parameters, IDictionary<string, string> headers)
        {
            // Request reads these values back through the properties: APIEndPoint returns the same
            // _url that APIUrl sets, so a later Init replaces the endpoint of any request that has
            // not yet read it.
            RequestParameters = parameters;
            RequestHeaders = headers;
            APIUrl = url;
        }

        /// <summary>
        /// Send a request
        /// </summary>
        private async Task<T> Request<T>(WebRequestMethod httpMethod)
        {
            // make a request        
            var result = await WebRequestHelper.JsonRequest(APIEndPoint, httpMethod, RequestHeaders, RequestParameters);

            // set http response
            SetHttpResponse(result);

            // get the data
            var data = ((T)result.Data);

            // return the data
            return data;
        }

        /// <summary>
        /// Set http response
        /// </summary>
        private void SetHttpResponse(WebResponse result)
        {
            // This runs before Request casts Data to T. When that cast throws, the response
            // properties still describe this request. A null Data casts to null for a reference T
            // but throws for a non-nullable value type.
            APIHttpResponse = result.Response;
            APIHttpResponseStatus = result.ResponseStatus.ToString();
            APIHttpResponseCode = result.ResponseCode;
        }

        #endregion

    }

    #endregion

}
