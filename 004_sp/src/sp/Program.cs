/*
 * Reinstalls a driver file that matches the running Windows version and bitness. Main builds a
 * source path under a relative "sp" folder, using Program.GetOSName and the OS bitness, and a
 * destination in the Windows drivers folder. It then stops the service, unregisters the driver
 * with nfregdrv.exe, swaps the file and registers it again. Utilities supplies the registry and
 * WMI version lookup and the blocking process runner these steps use; its string, resource and URI
 * helpers are not called from Main.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SplitTunnelFix
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Preparing\n");
            // The path is relative, so it resolves against the working directory, e.g.
            // sp\driver\windows8\amd64\avpndriver.sys on 64-bit Windows 10.
            string sourceFile = Path.Combine("sp", "driver", GetOSName(), Environment.Is64BitOperatingSystem ? "amd64" : "i386", "avpndriver.sys");
            // A 32-bit process on 64-bit Windows has System32 redirected to SysWOW64, so
            // "sysnative" is used to reach the real System32; when the bitness matches, System32
            // is used directly.
            string destinationFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), Environment.Is64BitProcess == Environment.Is64BitOperatingSystem ? "System32" : "sysnative", "drivers", "avpndriver.sys");
            // Each call blocks until the tool exits and its exit code is ignored, so an already
            // stopped service does not halt the sequence.
            Utilities.ExecuteProcessAndWait("sc", "stop avpndriver");
            Utilities.ExecuteProcessAndWait("sp\\release\\nfregdrv.exe", "-u avpndriver");

            if (File.Exists(destinationFile))
            {
                // File.Copy without the overwrite flag throws if the destination exists, so the
                // old file is deleted first.
                File.Delete(destinationFile);
            }

            Console.WriteLine("Applying Fix\n");
            File.Copy(sourceFile, destinationFile);
            Utilities.ExecuteProcessAndWait("sp\\release\\nfregdrv.exe", "avpndriver");
            Console.WriteLine("Fix Applied successfully\n");
            // Keeps the final message on screen for two seconds before the process exits.
            System.Threading.Thread.Sleep(2000);
        }
        private static string GetOSName()
        {
            var osName = Utilities.GetOSName();
            // Any name containing "windows 10" or "windows 8" (which also matches 8.1) selects the
            // windows8 folder; everything else, including "", selects windows7.
            if (osName.ToLower().Contains("windows 10") || osName.ToLower().Contains("windows 8"))
            {
                return "windows8";
            }

            return "windows7";
        }
    }
    static class Utilities
    {
        /// <summary>
        /// Reads ProductName first; if that throws, it tries a second key's CurrentVersion value
        /// and then the WMI Win32_OperatingSystem Caption, and any failure there yields "".
        /// </summary>
        internal static string GetOSName()
        {
            try
            {
                return (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion")
                    .GetValue("ProductName");
            }
            catch
            {
                try
                {
                    using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\WindowsNT\\CurrentVersion"))
                    {
                        if (key != null)
                        {
                            return key.GetValue("CurrentVersion").ToString();
                        }
                    }

                    var result = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem")
                        .Get().OfType<System.Management.ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault();
                    return result != null ? result.ToString() : "";
                }
                catch
                {
                }
            }

            return "";
        }

        /// <summary>
        /// Null, empty or whitespace-only input is returned unchanged; otherwise the text is
        /// trimmed and lowercased and only its first character is capitalized, e.g. "  hELLO world
        /// " becomes "Hello world".
        /// </summary>
        public static string ToPascalCase(this string str)
        {
            if (string.IsNullOrEmpty(str) || str.Trim().Length == 0)
            {
                return str;
            }

            // Lower case everything
            str = str.ToLower().Trim();

            var pascalCaseString = new StringBuilder();

            // Make the first letter ToUpper
            pascalCaseString.Append(str.First().ToString().ToUpper());

            // Combine the rest of the chart
            pascalCaseString.Append(string.Join("", str.Skip(1).ToArray()));

            return pascalCaseString.ToString();
        }
        /// <summary>
        /// Runs the program without a window, waits for it to exit, then returns all of its
        /// standard output; standard error is redirected but never read.
        /// </summary>
        public static string ExecuteProcessAndWait(string fileName, string args)
        {
            var proc = new System.Diagnostics.Process
            {
                StartInfo =
                {
                    CreateNoWindow = true,
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                    FileName = fileName,
                    Arguments = args,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = true,
                    RedirectStandardError = true
                },

                EnableRaisingEvents = false
            };
            proc.Start();
            proc.WaitForExit();
            return proc.StandardOutput.ReadToEnd();
        }

        /// <summary>
        /// Returns the text of the embedded resource "SelfDNSVerification." plus filename; an empty
        /// name, a missing resource (null stream) or a read error all give null.
        /// </summary>
        public static string ReadLocalFile(string filename)
        {
            try
            {
                if (string.IsNullOrEmpty(filename)) return null;
                var assembly = typeof(Utilities).GetTypeInfo().Assembly;
                var resourceName = "SelfDNSVerification." + filename;

                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch
            {
                // No Log
            }

            return null;
        }

        internal static string GetJoinedPath(string basePath, params string[] trailingPaths)
        {
            if (trailingPaths != null && trailingPaths.Any())
            {
                // Had to do this coz System.IO.Path.Combine won't work as expected
                var trailingPath = "";
                foreach (var path in trailingPaths)
                {
                    trailingPath += path.Trim('/') + "/";
                }

                return new Uri(new Uri(basePath), trailingPath).ToString();
            }

            return basePath;
        }
    }
}
