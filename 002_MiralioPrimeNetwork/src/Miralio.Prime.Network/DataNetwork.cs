using System;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Text.RegularExpressions;
using System.IO.Compression;
using Miralio.Prime.Core.Models;
using Miralio.Prime.Core.INetwork;
using Miralio.Prime.Core.Providers;
using Miralio.Prime.Core.Wrappers;

namespace Miralio.Prime.Network
{
    #region Concrete class : DataNetwork

    /// <summary>
    /// Reads connection data from a zipped XML file and display settings from a plain XML file.
    /// </summary>
    class DataNetwork : BaseNetwork, IDataNetwork
    {
        #region Variables

        private static DataNetwork _instance;

        #endregion

        #region Properties

        /// <summary>
        /// Get success code
        /// </summary>
        public override int SuccessCode { get { return 0; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get connection data
        /// </summary>
        public async Task<ConnectionDataModel> GetConnectionData()
        {
            // Three outcomes: an empty stream gives an empty model, and any failure gives null.
            // Failures include a missing file, a bad archive, zero or several entries ending in
            // "xml", or XML that won't deserialize.
            try
            {
                // get path to zip file
                var filepath = Miralio.Prime.Core.Configurations.Paths.ConnectionDataZipFile;

                // get the data
                using (var stream = await GetFileStream(filepath))
                {
                    // if stream exists
                    if (stream.Length > 0)
                    {

                        // extract the zip file(s) to folder           
                        using (var archive = new ZipArchive(stream))
                        {
                            // get the entry
                            var entry = archive.Entries.Where(x => x.Name.EndsWith("xml")).SingleOrDefault();

                            // open stream
                            using (var xmlStream = entry.Open())
                            using (var reader = new StreamReader(xmlStream))
                            {
                                // read the stream
                                var data = reader.ReadToEnd();

                                // update the date
                                var updateDate = Regex.Replace(data, "update=\".*?\"", "update=\"" + "/*level:date='current'*/" + "\"");

                                // update the document
                                var doc = XmlWrapper.LoadContent(updateDate);

                                // Deserializes the rewritten text, so every update attribute
                                // carries the replaced value rather than what the file held.
                                return Serializer.DeserializeObjectToXml<ConnectionDataModel>(doc);
                            }
                        }
                    }
                }

                // reture the data
                return new ConnectionDataModel { };
            }
            catch
            {
                // Null, unlike the empty model above, tells callers that reading or parsing
                // failed.
                return null;
            }
        }

        /// <summary>
        /// Load display data
        /// </summary>
        public async Task<ApiEnvelope<DisplayOnlyDataModel>> GetDisplayOnlyData()
        {
            // This never throws or returns null. A missing file or unreadable XML gives an
            // envelope holding a default DisplayOnlyDataModel.
            try
            {
                // get path to xml file
                var filepath = Miralio.Prime.Core.Configurations.Paths.ConnectionAppSettingsXmlFile;

                // get the data
                var data = File.ReadAllText(filepath);

                // convert the string to document
                var doc = XmlWrapper.LoadContent(data);

                // reture the data
                return await Task.FromResult(
                        new ApiEnvelope<DisplayOnlyDataModel>
                        {
                            ResponseData = Serializer.DeserializeObjectToXml<DisplayOnlyDataModel>(doc)
                        });
            }
            catch
            {
                // reture the data
                return await Task.FromResult(new ApiEnvelope<DisplayOnlyDataModel> { ResponseData = new DisplayOnlyDataModel() });
            }
        }

        #endregion
    }

    #endregion
}
