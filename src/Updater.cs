using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RalraLor
{
    /// <summary>
    /// Reads the bus structure and runs the firmware update queue on background workers. Both are
    /// started from the caller's thread, so every event reaches the caller on that thread.
    /// </summary>
    class Updater
    {
        public delegate void DiscovererCompleteEventHandler(object source);
        public delegate void DiscovererDoneHandler(object source, Device[] devices);
        public delegate void UpdateErrorEventHandler(object source, string errorMsg);
        public delegate void UpdateCompleteEventHandler(object source, bool[] updateResults);

        public event DiscovererCompleteEventHandler DiscovererCompleteEvent;
        public event DiscovererDoneHandler DiscovererDoneEvent;
        public event UpdateErrorEventHandler UpdateErrorEvent;
        public event UpdateCompleteEventHandler UpdateCompleteEvent;

        // parametry rozgłoszenia na magistrali i czas zbierania odpowiedzi
        private const UInt16 BROADSHOUT_LENGTH_IN_TICKS = 100;
        private const byte CYCLE_LENGTH_IN_TICKS = 10;
        private const int DISCOVERY_TIMEOUT = 2000;

        private BackgroundWorker backgroundWorker_discoverer;
        private BackgroundWorker backgroundWorker_updater;

        /// <summary>
        /// Set when the user closes the Waiter during an update; the run stops before the next
        /// device.
        /// </summary>
        private volatile bool updateCancelled;

        /// <summary>
        /// One result per device of the running update, in the given order.
        /// </summary>
        private bool[] updateResults;

        public Updater()
        {
            backgroundWorker_discoverer = new BackgroundWorker();
            backgroundWorker_discoverer.DoWork += new DoWorkEventHandler(discoverer_DoWork);
            backgroundWorker_discoverer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(discoverer_RunWorkerCompleted);

            backgroundWorker_updater = new BackgroundWorker();
            backgroundWorker_updater.WorkerReportsProgress = true;
            backgroundWorker_updater.DoWork += new DoWorkEventHandler(updater_DoWork);
            backgroundWorker_updater.ProgressChanged += new ProgressChangedEventHandler(updater_ProgressChanged);
            backgroundWorker_updater.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updater_RunWorkerCompleted);

            Waiter.OnExit += new Waiter.OnExitHandler(Waiter_OnExit);
        }

        private void Waiter_OnExit(object source, bool forcedExit)
        {
            if (forcedExit)
                updateCancelled = true;
        }

        /// <summary>
        /// Returns true, and starts nothing, while an earlier discovery is still running.
        /// </summary>
        public bool StartDiscovery(ConnectionPort port)
        {
            if (backgroundWorker_discoverer.IsBusy)
                return true;

            Trace.Info("Pobieranie struktury systemu...");
            Waiter.Reset();
            Waiter.SetTitle("Pobieranie struktury systemu");
            Waiter.ShowUpTo(Waiter.Level.Low);
            Waiter.UseMarquee(true, Waiter.Level.Low);
            Waiter.SetText("Odpytywanie urządzeń na magistrali", Waiter.Level.Low);

            Command.SetPort(port);
            backgroundWorker_discoverer.RunWorkerAsync();
            return false;
        }

        /// <summary>
        /// Every device still in its boot loader answers the broadcast with CMD_INFO. The address
        /// in each answer's head is the ID of the bus the device hangs on.
        /// </summary>
        private void discoverer_DoWork(object sender, DoWorkEventArgs e)
        {
            List<Device> devices = new List<Device>();
            e.Result = devices.ToArray();

            Command.BroadShoutStart(0, BROADSHOUT_LENGTH_IN_TICKS, CYCLE_LENGTH_IN_TICKS);

            List<byte[]> answers;
            List<Defs.cmd_head_t> heads;
            Command.TimeoutMode = Command.eTimeoutMode.AlwaysWait;
            try
            {
                answers = Command.Read(DISCOVERY_TIMEOUT, Defs.Cmds.CMD_INFO, out heads);
            }
            catch (Defs.CommandExceptionReceiveDataEmpty)
            {
                Trace.Warning("Żadne urządzenie nie odpowiedziało");
                return;
            }
            catch (Defs.CommandExceptionReceiveDataError ex)
            {
                Trace.Warning(ex.Message);
                return;
            }
            finally
            {
                Command.TimeoutMode = Command.eTimeoutMode.WaitUntilReceived;
            }

            for (int i = 0; i < answers.Count; i++)
            {
                object boxed = new Defs.cmd_info_t();
                Command.ByteArrayToStructure(answers[i], ref boxed);
                Defs.cmd_info_t info = (Defs.cmd_info_t)boxed;

                if (!devices.Exists(d => d.about.ID == info.id))
                    devices.Add(new Device((int)heads[i].addr, info));
            }
            e.Result = devices.ToArray();
        }

        private void discoverer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Device[] devices = new Device[0];
            if (e.Error != null)
                Trace.Error("Błąd pobierania struktury systemu: " + e.Error.Message);
            else
                devices = (Device[])e.Result;

            if (DiscovererDoneEvent != null)
                DiscovererDoneEvent(this, devices);

            if (DiscovererCompleteEvent != null)
                DiscovererCompleteEvent(this);
        }

        public void StartUpdate(Device[] devices, ConnectionPort port)
        {
            Trace.Info("Rozpoczęcie aktualizacji urządzeń: " + devices.Length);
            Waiter.Reset();
            Waiter.SetTitle("Aktualizacja oprogramowania");
            Waiter.ShowUpTo(Waiter.Level.Low);
            Waiter.UseMarquee(false, Waiter.Level.Low);

            updateCancelled = false;
            updateResults = new bool[devices.Length];
            Command.SetPort(port);
            backgroundWorker_updater.RunWorkerAsync(devices);
        }

        /// <summary>
        /// Updates the devices in the given order, one result per device. A failed device does not
        /// stop the others; closing the Waiter stops the run before the next device.
        /// </summary>
        private void updater_DoWork(object sender, DoWorkEventArgs e)
        {
            Device[] devices = (Device[])e.Argument;
            bool[] results = updateResults;

            Command.SetFastMode(true, devices);
            try
            {
                for (int i = 0; i < devices.Length && !updateCancelled; i++)
                {
                    Waiter.SetText(String.Format("{0} ({1} z {2})", devices[i].about.name, i + 1, devices.Length), Waiter.Level.Low);
                    Waiter.SetProgress(i, devices.Length, Waiter.Level.Low);
                    try
                    {
                        results[i] = devices[i].combos.Update().success;
                    }
                    catch (Exception ex)
                    {
                        Trace.Error(ex.Message);
                        results[i] = false;
                    }

                    if (!results[i])
                        backgroundWorker_updater.ReportProgress(0, "Nie udało się zaktualizować urządzenia: " + devices[i].ToString());
                }
                Waiter.SetProgress(100, Waiter.Level.Low);
            }
            finally
            {
                Command.SetFastMode(false, devices);
            }
        }

        private void updater_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (UpdateErrorEvent != null)
                UpdateErrorEvent(this, (string)e.UserState);
        }

        private void updater_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Waiter.Done();

            if (e.Error != null)
                Trace.Error("Błąd aktualizacji: " + e.Error.Message);

            if (UpdateCompleteEvent != null)
                UpdateCompleteEvent(this, updateResults);
        }
    }
}
