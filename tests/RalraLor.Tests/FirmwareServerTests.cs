using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace RalraLor.Tests
{
    /// <summary>
    /// The firmware package of the update-server stand-in (stubs/update_server.py) beside the exe,
    /// and the check against the stand-in.
    /// </summary>
    public class FirmwareServerTests : IDisposable
    {
        private readonly string package = Path.Combine(Application.StartupPath, "firmware.zip");
        private readonly string folder = Path.Combine(Application.StartupPath, "firmware");
        private readonly int port = Helpers.FreePort();
        private readonly Process server;

        public FirmwareServerTests()
        {
            Clean();
            server = Helpers.StartStub("update_server.py", "--port " + port);
            Helpers.WaitFor(() => Download("firmware-checksum.php") != null, 10000, "stand-in serwera aktualizacji");
        }

        private void Clean()
        {
            File.Delete(package);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        public void Dispose()
        {
            server.Kill();
            Clean();
        }

        private byte[] Download(string page)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Proxy = new WebProxy("127.0.0.1", port);
                    return client.DownloadData("http://updates.example/firmware/" + page);
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        [Fact]
        public void PackageBesideTheExe_IsUnpackedByTheLookup()
        {
            File.WriteAllBytes(package, Download("firmware.zip"));

            FirmwareFile[] files = DeviceXML.GetFirmwareFiles();

            Assert.Equal(3, files.Length);
            FirmwareFile relay = Array.Find(files, f => f.devType == DevType.tukanRelay);
            Assert.Equal("1.07", relay.version);
            Assert.True(File.Exists(relay.path));
            Assert.Single(DeviceXML.GetFirmwareFiles(DevType.mainboard));
        }

        [Fact]
        public void Check_WithTheServersPackageInPlace_FindsNoNewVersions()
        {
            File.WriteAllBytes(package, Download("firmware.zip"));
            TextWriter console = Console.Out;
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            StringWriter log = new StringWriter();
            try
            {
                Console.SetOut(TextWriter.Synchronized(log));
                Trace.InfoAllowed = Trace.ErrorAllowed = true;
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);

                DeviceXML.CheckForNewFirmware();

                Helpers.WaitFor(() => log.ToString().Contains("Brak nowych wersji oprogramowania") || log.ToString().Contains("<E>"), 15000, "wynik sprawdzania");
                Assert.Contains("Brak nowych wersji oprogramowania", log.ToString());
                Assert.DoesNotContain("Dostępne są nowe wersje", log.ToString());
            }
            finally
            {
                Console.SetOut(console);
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
