using Miralio.Prime.Core.Models;
using System.Threading.Tasks;

namespace Miralio.Prime.Core.INetwork
{
    /// <summary>
    /// A network that sends requests to the API
    /// </summary>
    public interface IBaseNetwork
    {
    }

    public interface ILocationNetwork
    {
        /// <summary>
        /// Get the location of the ip, or the user's own without one
        /// </summary>
        Task<LocationModel> GetLocation(string ip);
    }

    public interface IDataNetwork
    {
        /// <summary>
        /// Get connection data
        /// </summary>
        Task<ConnectionDataModel> GetConnectionData();

        /// <summary>
        /// Load display data
        /// </summary>
        Task<ApiEnvelope<DisplayOnlyDataModel>> GetDisplayOnlyData();
    }
}
