using Miralio.Prime.Core.Helpers;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Miralio.Prime.Core.Providers
{
    /// <summary>
    /// Downloads files
    /// </summary>
    public static class FileProvider
    {
        /// <summary>
        /// Download the file into a memory stream; a failed download throws
        /// </summary>
        public static async Task<Stream> GetFileStreamAndSaveToAsyncMemory(Uri uri)
        {
            return new MemoryStream(await WebRequestHelper.Client.GetByteArrayAsync(uri));
        }
    }
}
