using Miralio.Prime.Core.INetwork;
using Miralio.Prime.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Miralio.Prime.Network
{
    internal class LocationNetwork : BaseNetwork, ILocationNetwork
    {
        /// <summary>
        /// Returns LocationModel object with current VPN user's city and Country Code.
        /// 
        ///  If the URL has query parameter as "ip" then same query parameter value will be passed
        ///  as the city else it'll return the VPN user's city
        /// </summary>
        /// <param name="ip">whill be passed as query parameter "ip" in the URL</param>
        /// <returns></returns>
        /// 
        internal static LocationNetwork Instance;
        /// <summary>
        /// The given ip is sent as the only query parameter, and the LocationModel from GetAsync is
        /// returned unchanged; exceptions from the awaited call reach the caller.
        /// </summary>
        public async Task<LocationModel> GetLocation(string ip)
        {
            List<QueryParam> Query = new List<QueryParam>();
            // The parameter is added even when ip is null or empty.
            Query.Add(new QueryParam("ip", ip));
            var response = await GetAsync<LocationModel>(1556, 0, null, Query);

            return response;     // returns LocationModel object
        }
    }
}
