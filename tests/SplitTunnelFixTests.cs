/*
 * Runs run-sp.sh under sh with a Windows product name and checks that it stops and reinstalls
 * avpndriver, then installs the driver folder for that version.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Miralio.Prime.Tests
{
    public class SplitTunnelFixTests
    {
        [Theory]
        [InlineData("Windows 10 Pro", "windows8")]
        [InlineData("Windows 7 Professional", "windows7")]
        public void StartScript_ReinstallsTheDriverOfTheWindowsVersion(string productName, string driver)
        {
            var script = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/windows/run-sp.sh"));
            using var process = Process.Start(new ProcessStartInfo("sh", new[] { script, productName }) { RedirectStandardOutput = true });

            // Reading all output before waiting keeps the script from blocking on a full pipe.
            var output = process.StandardOutput.ReadToEnd();

            Assert.True(process.WaitForExit(60000));
            Assert.Contains("sc stop avpndriver\nnfregdrv -u avpndriver\nnfregdrv avpndriver\ninstalled: sp/driver/" + driver + "/", output);
        }
    }
}
