using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program's classes keep their state in statics (Command, DeviceXML, Waiter), so the tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalraLor.Tests
{
    static class Helpers
    {
        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "stubs", "panel.py")))
                    dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
                return dir;
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts a stand-in of stubs/ with python3; the caller kills it.</summary>
        public static Process StartStub(string script, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("python3", Path.Combine(RepoRoot, "stubs", script) + " " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            return process;
        }

        /// <summary>
        /// The Waiter's statics exist only after a Waiter is built. The test thread keeps its own
        /// synchronization context, so the workers' events do not wait for a message loop.
        /// </summary>
        public static Waiter NewWaiter()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            Waiter waiter = new Waiter();
            SynchronizationContext.SetSynchronizationContext(context);
            return waiter;
        }

        public static void WaitFor(Func<bool> condition, int milliseconds, string what)
        {
            Stopwatch timer = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(timer.ElapsedMilliseconds < milliseconds, "Nie doczekano się: " + what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>
    /// The panel stand-in connected to a ConnectionPortGPRS listening on 127.0.0.1, as Form_main
    /// opens it; Updater and the Waiter set up as Form_main sets them up.
    /// </summary>
    sealed class Bus : IDisposable
    {
        public readonly ConnectionPortGPRS Port = new ConnectionPortGPRS();
        public readonly Updater Updater;
        public readonly Waiter Waiter;
        private readonly Process panel;

        public Bus()
        {
            Waiter = Helpers.NewWaiter();
            Updater = new Updater();
            Port.IP = IPAddress.Loopback;
            Port.Port = Helpers.FreePort();
            Port.Init();
            panel = Helpers.StartStub("panel.py", "--port " + Port.Port + " 127.0.0.1");
            Helpers.WaitFor(() => Port.ProtocolIsConnected(), 20000, "połączenie stand-ina panelu");
        }

        public Device[] Discover()
        {
            Device[] found = null;
            ManualResetEvent complete = new ManualResetEvent(false);
            Updater.DiscovererDoneHandler done = (s, devices) => found = devices;
            Updater.DiscovererCompleteEventHandler completed = s => complete.Set();
            Updater.DiscovererDoneEvent += done;
            Updater.DiscovererCompleteEvent += completed;
            try
            {
                Assert.False(Updater.StartDiscovery(Port));
                Assert.True(complete.WaitOne(20000), "Pobieranie struktury nie zakończyło się");
            }
            finally
            {
                Updater.DiscovererDoneEvent -= done;
                Updater.DiscovererCompleteEvent -= completed;
            }
            return found;
        }

        public Device Find(Device[] devices, DevType type)
        {
            return Array.Find(devices, d => d.about.type == type);
        }

        public void Dispose()
        {
            Port.Close();
            if (!panel.WaitForExit(3000))
                panel.Kill();
            Waiter.Dispose();
        }
    }
}
