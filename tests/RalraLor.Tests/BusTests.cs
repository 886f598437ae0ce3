using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace RalraLor.Tests
{
    /// <summary>
    /// The device jobs over TCP/IP against the panel stand-in (stubs/panel.py).
    /// </summary>
    public class BusTests
    {
        [Fact]
        public void Discovery_GivesTheFiveDevicesWithTheirParents()
        {
            using (Bus bus = new Bus())
            {
                Device[] devices = bus.Discover();

                Assert.Equal(5, devices.Length);
                Device mainboard = bus.Find(devices, DevType.mainboard);
                Device tukan = bus.Find(devices, DevType.expTukan);
                Assert.Equal(Command.ID_PC, mainboard.about.ID_of_parent);
                Assert.Equal(5, mainboard.about.version_BL);
                Assert.Equal("V 1.06", mainboard.about.version_main);
                Assert.Equal(mainboard.about.ID, bus.Find(devices, DevType.lcd).about.ID_of_parent);
                Assert.Equal(mainboard.about.ID, bus.Find(devices, DevType.expGsm).about.ID_of_parent);
                Assert.Equal(mainboard.about.ID, tukan.about.ID_of_parent);
                Assert.Equal(tukan.about.ID, bus.Find(devices, DevType.tukanRelay).about.ID_of_parent);
                Assert.Equal(Command.eTimeoutMode.WaitUntilReceived, Command.TimeoutMode);
            }
        }

        private static bool[] Update(Bus bus, Device device, string path, out string error)
        {
            bool[] results = null;
            string lastError = null;
            ManualResetEvent complete = new ManualResetEvent(false);
            ManualResetEvent failed = new ManualResetEvent(false);
            bus.Updater.UpdateErrorEvent += (s, msg) => { lastError = msg; failed.Set(); };
            bus.Updater.UpdateCompleteEvent += (s, r) => { results = r; complete.Set(); };

            device.SetUpgradeQueue(new FirmwareFile { devType = device.about.type, path = path, version = "1.07" });
            bus.Updater.StartUpdate(new Device[] { device }, bus.Port);
            Assert.True(complete.WaitOne(120000), "Aktualizacja nie zakończyła się");
            // without a message loop the error and the completion may come in either order
            failed.WaitOne(results[0] ? 0 : 5000);
            error = lastError;
            return results;
        }

        [Fact]
        public void Update_ProgramsTheDeviceAndItsInfoReportsTheNewVersion()
        {
            using (Bus bus = new Bus())
            {
                Device relay = bus.Find(bus.Discover(), DevType.tukanRelay);
                string error;

                bool[] results = Update(bus, relay, Path.Combine(Helpers.RepoRoot, "stubs", "firmware", "tukan_przekaznik_1_07.bin"), out error);

                Assert.Equal(new[] { true }, results);
                Assert.Null(error);
                Assert.True(relay.actions.GetInfo().success);
                Assert.Equal("V 1.07", relay.about.version_main);
            }
        }

        [Fact]
        public void Update_FileOutsideTheCodeMemory_RaisesUpdateError()
        {
            string path = Path.Combine(Path.GetTempPath(), "poza_pamiecia.hex");
            // one data record at 0x00F00000, past the relay's code memory
            File.WriteAllText(path, ":0200000400F00A\n:0400000001020304F2\n:00000001FF\n");
            using (Bus bus = new Bus())
            {
                Device relay = bus.Find(bus.Discover(), DevType.tukanRelay);
                string error;

                bool[] results = Update(bus, relay, path, out error);

                Assert.Equal(new[] { false }, results);
                Assert.Contains("Tukan przekaźnik", error);
                Assert.Equal("V 1.01", relay.about.version_main);
            }
        }

        /// <summary>
        /// Shows the Waiter as Form_main does, until Done; a transfer that never ends closes it
        /// after a minute.
        /// </summary>
        private static void ShowWaiter(Bus bus)
        {
            using (System.Windows.Forms.Timer timeout = new System.Windows.Forms.Timer { Interval = 60000 })
            {
                timeout.Tick += (s, e) => Waiter.Done();
                timeout.Start();
                bus.Waiter.ShowDialog();
            }
        }

        /// <summary>
        /// The WindowsForms context of this thread: it posts through a control made on it, as
        /// Mono's WindowsForms context does for the one thread that used it first (in the tests,
        /// another test's thread).
        /// </summary>
        private sealed class ThreadFormsContext : SynchronizationContext
        {
            private readonly System.Windows.Forms.Control control = new System.Windows.Forms.Control();

            public ThreadFormsContext()
            {
                control.CreateControl();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                control.BeginInvoke(d, state);
            }
        }

        [Fact]
        public void Settings_BackupGivesTheDeviceBytesAndRestoreIsReadBack()
        {
            SynchronizationContext testContext = SynchronizationContext.Current;
            using (Bus bus = new Bus())
            {
                Device mainboard = bus.Find(bus.Discover(), DevType.mainboard);
                int size = DeviceXML.GetDataSettingsSize(mainboard.about.type);
                MemoryViewer viewer = new MemoryViewer();
                viewer.Device = mainboard;
                bool? readError = null, writeError = null;
                viewer.MemoryReadComplete += (s, isError) => { readError = isError; Waiter.Done(); };
                viewer.MemoryWriteComplete += (s, isError) => { writeError = isError; Waiter.Done(); };
                // as in Form_main, the completions come through the message loop of ShowDialog
                SynchronizationContext.SetSynchronizationContext(new ThreadFormsContext());
                try
                {
                    // as Form_main does it: start the transfer, then show the Waiter until Done
                    Assert.False(viewer.GetMemory(bcmem_check_t.BCMEM_CHECK_TYPE_DATA, 0, (uint)size));
                    ShowWaiter(bus);
                    Assert.Equal(false, readError);
                    Assert.Equal(Enumerable.Range(0, size).Select(i => (byte)(i * 7 + 3)), viewer.GetMemory());

                    byte[] settings = Enumerable.Range(0, size).Select(i => (byte)(255 - i)).ToArray();
                    Assert.False(viewer.SendMemory(bcmem_check_t.BCMEM_CHECK_TYPE_DATA, 0, settings));
                    ShowWaiter(bus);
                    Assert.Equal(false, writeError);

                    readError = null;
                    Assert.False(viewer.GetMemory(bcmem_check_t.BCMEM_CHECK_TYPE_DATA, 0, (uint)size));
                    ShowWaiter(bus);
                    Assert.Equal(false, readError);
                    Assert.Equal(settings, viewer.GetMemory());

                    // the viewer's Send resends the edited buffer to the same place, with no dialog
                    viewer.SetMemory(0, 0x5A);
                    writeError = null;
                    viewer.SendMemory();
                    Helpers.WaitFor(() => writeError != null, 60000, "ponowny zapis");
                    Assert.Equal(false, writeError);
                    Assert.False(viewer.GetMemory(bcmem_check_t.BCMEM_CHECK_TYPE_DATA, 0, (uint)size));
                    ShowWaiter(bus);
                    Assert.Equal(0x5A, viewer.GetMemory()[0]);
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(testContext);
                }
            }
        }

        [Fact]
        public void Waiter_DoneBeforeShowDialog_StillClosesIt()
        {
            using (Waiter waiter = Helpers.NewWaiter())
            using (System.Windows.Forms.Timer timeout = new System.Windows.Forms.Timer { Interval = 10000 })
            {
                bool timedOut = false;
                timeout.Tick += (s, e) => { timedOut = true; Waiter.Done(); };
                timeout.Start();
                // a worker that ends before its caller reaches ShowDialog
                Waiter.Reset();
                Waiter.Done();

                waiter.ShowDialog();

                Assert.False(timedOut);
            }
        }

        [Fact]
        public void Send_WithNoClient_ThrowsAndDoesNotHoldTheWaitForTheSend()
        {
            ConnectionPortGPRS port = new ConnectionPortGPRS();
            port.IP = System.Net.IPAddress.Loopback;
            port.Port = Helpers.FreePort();
            port.Init();
            try
            {
                Assert.Throws<ConnectionPort.ConnectionPortException>(() => port.Send(new MemoryStream(new byte[] { 0x66, 0xAA })));
                Assert.True(System.Threading.Tasks.Task.Run(() => port.WaitForSendComplete()).Wait(5000));
            }
            finally
            {
                port.Close();
            }
        }

        [Fact]
        public void DoResetAll_LeavesTheNextDiscoveryEmpty()
        {
            using (Bus bus = new Bus())
            {
                Device mainboard = bus.Find(bus.Discover(), DevType.mainboard);

                Assert.True(mainboard.actions.DoResetAll().success);

                Assert.Empty(bus.Discover());
            }
        }
    }
}
