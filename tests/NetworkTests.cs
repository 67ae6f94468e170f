/*
 * Exercises the network library against the local PrimeApiServer. Each test's constructor points
 * Links.BaseUri at that server and registers the network library, then the tests take
 * ILocationNetwork and IDataNetwork from DIManager and check what they make of the server's
 * answers. The tests steer those answers by writing files into the Downloads temp folder and
 * removing them again. Paths and DIManager are static, so a test that changes a path puts it back.
 */
using Miralio.Prime.Core.Configurations;
using Miralio.Prime.Core.Helpers;
using Miralio.Prime.Core.INetwork;
using Miralio.Prime.Core.Managers;
using PrimeApi;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.PortableExecutable;
using System.Runtime.Loader;
using System.Threading.Tasks;
using Xunit;

namespace Miralio.Prime.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Static fields initialize in textual order, so the folder and the port exist before
        /// Server starts with them.
        /// </summary>
        private static readonly string Downloads = Directory.CreateTempSubdirectory().FullName;
        private static readonly int Port = FreePort();
        private static readonly HttpListener Server = PrimeApiServer.Start(Port, Downloads);

        /// <summary>
        /// xUnit builds a new instance for each test, so the address and the registration are set
        /// again before every test.
        /// </summary>
        public NetworkTests()
        {
            // the host's part: the API address, and the Network registered through its DependencyAssembly
            Links.BaseUri = "http://127.0.0.1:" + Port;
            DIManager.RegisterDependencies(Assembly.Load("Miralio.Prime.Network"));
        }

        [Fact]
        public void RegisterDependencies_RegistersTheNetworksOfAnUntamperedAssemblyOnly()
        {
            Assert.NotNull(DIManager.Get<ILocationNetwork>());
            Assert.NotNull(DIManager.Get<IDataNetwork>());

            // a copy with one byte changed in its last section, loaded on its own
            var bytes = File.ReadAllBytes(Assembly.Load("Miralio.Prime.Network").Location);
            // The last section header gives the file offset and length of that section's raw data;
            // flipping the low bit of its final byte changes the file while leaving the headers
            // readable.
            var section = new PEReader(new MemoryStream(bytes)).PEHeaders.SectionHeaders.Last();
            bytes[section.PointerToRawData + section.SizeOfRawData - 1] ^= 1;
            var copy = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Miralio.Prime.Network.dll");
            File.WriteAllBytes(copy, bytes);
            // A separate load context lets the altered copy load beside the already loaded
            // assembly of the same name.
            var tampered = new AssemblyLoadContext("tampered").LoadFromAssemblyPath(copy);

            var error = Assert.Throws<Exception>(() => DIManager.RegisterDependencies(tampered));
            Assert.Equal("Miralio.Prime.Network is tampered.", error.Message);
        }

        [Fact]
        public async Task GetLocation_AnswersTheIpAsCityOrTheCallersOwnCity()
        {
            var network = DIManager.Get<ILocationNetwork>();

            var given = await network.GetLocation("203.0.113.7");
            var own = await network.GetLocation(null);

            Assert.Equal(("203.0.113.7", "AU"), (given.City, given.CountryCode));
            Assert.Equal(("Localhost", "ZZ"), (own.City, own.CountryCode));
        }

        [Fact]
        public async Task GetConnectionData_ReadsTheDownloadedZipOrGivesEmptyOrNull()
        {
            var network = DIManager.Get<IDataNetwork>();
            // The server answers requests under /Downloads/Link/linuxopenvpn/ with the file of
            // that name from Downloads, so this zip is what the network can download.
            var zip = Path.Combine(Downloads, Paths.ConnectionDataZipFile);
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("ConnectionData.xml").Open()))
            {
                writer.Write("<ConnectionData update=\"2020-01-01\"><Country Name=\"US\" /><Protocol Name=\"UDP\" /></ConnectionData>");
            }

            var data = await network.GetConnectionData();
            Assert.Equal(("/*level:date='current'*/", "US", "UDP"), (data.Update, data.Countries.Single().Name, data.Protocols.Single().Name));

            // An empty file is still found and gives a model with no countries; once the file is
            // deleted the server answers 404 and the result is null.
            File.WriteAllBytes(zip, new byte[0]);
            Assert.Empty((await network.GetConnectionData()).Countries);

            File.Delete(zip);
            Assert.Null(await network.GetConnectionData());
        }

        [Fact]
        public async Task GetDisplayOnlyData_ReadsTheShippedSettingsOrGivesAnEmptyModel()
        {
            var network = DIManager.Get<IDataNetwork>();
            var shipped = Paths.ConnectionAppSettingsXmlFile;

            Assert.Equal("United States", (await network.GetDisplayOnlyData()).ResponseData.Countries.First().Name);

            Paths.ConnectionAppSettingsXmlFile = Path.Combine(Downloads, "missing.xml");
            try
            {
                Assert.Empty((await network.GetDisplayOnlyData()).ResponseData.Countries);
            }
            finally
            {
                Paths.ConnectionAppSettingsXmlFile = shipped;
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
