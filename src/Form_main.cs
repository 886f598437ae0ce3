/*
 * Drives the main window of a device service tool: it opens a serial, TCP or test connection,
 * discovers devices into a tree, queues firmware updates, reads and writes device settings files,
 * and shows or edits raw device memory. The constructor sends Console output into the console box,
 * then Init builds the three ports, the timers, the Updater, the MemoryViewer and the Waiter, and
 * wires their events back to this form. Long operations start work and then block in the modal
 * Waiter dialog until a completion handler calls Waiter.Done. The two memoryRead... flags and
 * settingsFastModeDevice are shared state: each must be set before a MemoryViewer read or write
 * starts, because the completion handlers use them to choose between the settings-file path and
 * the grid viewer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Linq;
using System.IO;
using System.IO.Ports;

namespace RalraLor
{
    public partial class Form_main : Form
    {
        /// <summary>
        /// Delegate type used with BeginInvoke so BringToFront runs on the main form's UI thread
        /// even when requested from the splash thread.
        /// </summary>
        public delegate void BringToFrontInvoke();

        /// <summary>
        /// Writer that sends Console output into richTextBox_console; it is installed in the
        /// constructor and emptied by the Clear button.
        /// </summary>
        private StringRedir RedirConsole;
        /// <summary>
        /// The Console.Out in place before redirection, kept so the finalizer can put it back.
        /// </summary>
        private TextWriter ConsoleWriter;

        /// <summary>
        /// The port all commands use; Init sets it to the TCP port, and afterwards it is taken from
        /// comboBox_connectionType, whose only items are the three instances below.
        /// </summary>
        private ConnectionPort connectionPort;
        /// <summary>
        /// Each port is built once in Init and kept for the form's lifetime; switching type only
        /// repoints connectionPort, so values typed on a settings tab survive a switch.
        /// </summary>
        private ConnectionPortCOM connectionPortCOM;
        private ConnectionPortGPRS connectionPortGPRS;
        private ConnectionPortDummy connectionPortDummy;

        /// <summary>
        /// Keep-alive timer with a 5000 ms period, running only while a connection is up. Being a
        /// System.Timers.Timer, its Elapsed runs on a pool thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer cycleSendTimer;
        /// <summary>
        /// One-shot timer that starts the online firmware check 3000 ms after Init.
        /// </summary>
        private System.Timers.Timer firmwareCheckTimer;

        /// <summary>
        /// UI-thread timer that polls the serial port names once per second.
        /// </summary>
        private System.Windows.Forms.Timer serialPortTimer;
        /// <summary>
        /// True only between a successful Init and a Close in ConnectionPortRequest; the Connect
        /// button toggles on it, and the settings menu actions refuse to run while it is false.
        /// </summary>
        private bool isPortOpen;

        /// <summary>
        /// Runs discovery and firmware updates; its events fill the tree, report errors and prune
        /// the update queue.
        /// </summary>
        private Updater updater;
        
        /// <summary>
        /// Single wait dialog reused by discovery, update and settings transfers; the static
        /// Waiter.Done in the completion handlers ends its ShowDialog.
        /// </summary>
        private Waiter czekacz;
        
        /// <summary>
        /// When true, onMemoryReadComplete writes the bytes read to the chosen settings file; when
        /// false, it shows them in the grid. The settings read sets it, and the Load button clears
        /// it.
        /// </summary>
        private bool memoryReadIsReadingSettingsToFile;
        /// <summary>
        /// Counterpart for writes, read by onMemoryWriteComplete.
        /// </summary>
        private bool memoryReadIsWritingSettingsToFile;
        // The device whose fast mode the running settings transfer switches off when it ends.
        private Device settingsFastModeDevice;

        /// <summary>
        /// Holds the selected device and the address, length and bytes of the last read; the grid
        /// renders and edits through it.
        /// </summary>
        private MemoryViewer memoryViewer; 
        /// <summary>
        /// Background colour that marks a cell edited by the user; memoryViewerRefresh leaves the
        /// text colour of such cells alone, and CellEndEdit uses it to recognise a cell that was
        /// already changed.
        /// </summary>
        private Color changedCellColor = Color.Tomato;

        /// <summary>
        /// Created on the splash thread; StartSplashScreen checks it so a visible splash is not
        /// opened twice.
        /// </summary>
        private SplashScreen newSplashForm;

        /// <summary>
        /// Runs on its own background thread so the splash form gets its own message loop through
        /// ShowDialog beside the main window's loop. The timeout is boxed as an object,
        /// because ParameterizedThreadStart passes its argument that way.
        /// </summary>
        private void SplashFormThread(object timeoutObject)
        {
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            newSplashForm = new SplashScreen();
            newSplashForm.SetText("Wersja " + version.Major + "." + version.Minor + "\nDallenia Engineering");
            // OnExit is raised on the splash thread, so the handler must marshal to the main form.
            newSplashForm.OnExit += new SplashScreen.OnExitHandler(newSplashForm_OnExit);

            // A timeout of 0 (the About menu item) creates no close timer, so the splash stays
            // open until the user closes it; 3000 (from Shown) closes it after three seconds.
            int timeout = (int)timeoutObject;
            // A Windows Forms timer ticks on the thread that created it, here the splash thread,
            // whose message loop ShowDialog runs, so the Tick handler may close the form that
            // thread owns.
            System.Windows.Forms.Timer splashCloseTimer = new System.Windows.Forms.Timer();
            if (timeout > 0)
            {
                splashCloseTimer.Stop();
                splashCloseTimer.Interval = timeout;
                splashCloseTimer.Tick += new EventHandler(splashCloseTimer_Tick);
                splashCloseTimer.Start();
            }

            // Blocks this thread until the splash closes; the timer is then stopped so it cannot
            // tick against a closed form.
            newSplashForm.ShowDialog();
            splashCloseTimer.Stop();
        }

        private void BringToFrontDelegate()
        {
            this.BringToFront();
        }

        private void newSplashForm_OnExit(object source)
        {
            // From the splash thread InvokeRequired is true, and BeginInvoke queues BringToFront
            // on the main UI thread without waiting; a call already on the UI thread does nothing.
            if (this.InvokeRequired)
                this.BeginInvoke(new BringToFrontInvoke(BringToFrontDelegate));
        }

        private void splashCloseTimer_Tick(object sender, EventArgs e)
        {
            newSplashForm.Close();
        }

        private void StartSplashScreen(int timeout)
        {
            if (newSplashForm != null && newSplashForm.Visible)
                return;

            Thread splashThread = new Thread(new ParameterizedThreadStart(SplashFormThread));
            // A background thread, so a splash left open does not keep the process alive after the
            // main window exits.
            splashThread.IsBackground = true;
            splashThread.Start(timeout);
        }

        /// <summary>
        /// The splash is started from Form_main_Shown, once the main window has its handles; it
        /// closes itself after 3000 ms.
        /// </summary>
        public Form_main()
        {
            // The controls must exist before the redirect wraps richTextBox_console and before
            // Init configures them.
            InitializeComponent();

            Process currentProcess = Process.GetCurrentProcess();
            // Raises the priority of the whole process, not just the UI thread.
            currentProcess.PriorityClass = ProcessPriorityClass.AboveNormal;
            
            // Saved before SetOut replaces it, so the finalizer can restore the original writer.
            ConsoleWriter = Console.Out;
            RedirConsole = new StringRedir(ref richTextBox_console);
            Console.SetOut(RedirConsole);
            
            // Runs after redirection, so anything Init writes through Console appears in the
            // console box.
            Init();
        }

        private void firmwareCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Subscribed before the check starts so its completion is not missed; the timer is
            // one-shot, so this runs once.
            DeviceXML.DownloadFinishEvent += new DeviceXML.DownloadFinishHandler(DeviceXML_DownloadFinishEvent);
            DeviceXML.CheckForNewFirmware();
        }
        private void DeviceXML_DownloadFinishEvent()
        {
            Trace.Info("Odświeżanie listy oprogramowania...");
            // the download ends on a pool thread; the list box belongs to the UI thread
            BeginInvoke(new MethodInvoker(ResetFirmwareList));
        }

        /// <summary>
        /// Rebuilds the COM list only when the number of port names has changed, and never while
        /// the serial port is open, so the selected name cannot shift under a live connection. A
        /// swap that keeps the count the same is not picked up.
        /// </summary>
        private void SerialPortsRefresh()
        {
            if (connectionPortCOM.IsOpen)
                return;

            if (comboBox_ConnectionPortCOMName.Items.Count == SerialPort.GetPortNames().Length)
                return;

            comboBox_ConnectionPortCOMName.Items.Clear();
            // Clearing empties the text, and selecting index 0 raises TextChanged, which copies
            // the first name into connectionPortCOM.ComName; with no ports the box stays empty.
            comboBox_ConnectionPortCOMName.Items.AddRange(SerialPort.GetPortNames());

            if (comboBox_ConnectionPortCOMName.Items.Count > 0)
                comboBox_ConnectionPortCOMName.SelectedIndex = 0;
        }
        
        private void Init()
        {
            Trace.InfoAllowed = true;
            Trace.WarningAllowed = true;
            Trace.ErrorAllowed = true;
            // Detailed messages start off, matching the unchecked checkbox that toggles them.
            Trace.DebugAllowed = false;

            // The settings page and the test-connection page are removed at start. With the test
            // page gone, tabControl_ConnectionSettings has only index 0 (COM) and 1 (TCP), which
            // map one-to-one onto comboBox_connectionType indexes in
            // tabControl_ConnectionSettings_SelectedIndexChanged.
            tabControl_device.TabPages.Remove(tabPage_deviceSettings); 
            tabControl_ConnectionSettings.TabPages.Remove(tabPage_ConnectionSettingsDummy); 

            connectionPortCOM = new ConnectionPortCOM(); 
            connectionPortCOM.BaudRate = 115200;
            if (SerialPort.GetPortNames().Length > 0) 
                connectionPortCOM.ComName = SerialPort.GetPortNames()[0]; 
            else 
                connectionPortCOM.ComName = ""; 

            // The order of these Items.Add calls fixes the combo indexes, COM 0, TCP 1 and test 2,
            // which TabPageSettingsSet and the tab handler depend on.
            comboBox_connectionType.Items.Add(connectionPortCOM); 
            comboBox_ConnectionPortCOMName.Items.Clear(); 
            // With the list just cleared its count is 0, so the refresh refills it unless no ports
            // exist.
            SerialPortsRefresh();

            if (comboBox_ConnectionPortCOMName.Items.Count > 0) 
                comboBox_ConnectionPortCOMName.SelectedIndex = 0; 

            serialPortTimer = new System.Windows.Forms.Timer();
            serialPortTimer.Stop();
            serialPortTimer.Interval = 1000;
            serialPortTimer.Tick += new EventHandler(serialPortTimer_Tick);
            serialPortTimer.Start();
            
            // The same status handler serves all three ports.
            connectionPortCOM.ConnectionStatusChangeEvent += new ConnectionPort.ConnectionStatusChangeEventHandler(onConnectionStatusChange);
            
            connectionPortGPRS = new ConnectionPortGPRS();
            // Loopback is only the starting value; the TextChanged handler of the IP box replaces
            // it with the first local IPv4 address found below.
            connectionPortGPRS.IP = IPAddress.Loopback;
            connectionPortGPRS.Port = 5000;

            comboBox_connectionType.Items.Add(connectionPortGPRS);

            try
            {
                // Setting "" raises TextChanged, where IPAddress.Parse fails silently, so the IP
                // stays loopback until an address is written.
                textBox_connectionPortGPRS_IP.Text = "";
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ip in host.AddressList)
                {
                    // Only IPv4 addresses qualify, and the first one found wins.
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        textBox_connectionPortGPRS_IP.Text = ip.ToString();
                        break;
                    }
                }
                // Throws so that "no IPv4 address" reaches the same error log as a DNS failure;
                // the IP then stays loopback, and since the designer disables the IP box, the user
                // cannot type one.
                if (textBox_connectionPortGPRS_IP.Text.Length == 0)
                    throw new Exception("Nie odnaleziono lokalnego adresu IP");
            }
            catch (Exception e)
            {
                Trace.Error("Błąd połączenia sieciowego: " + e.Message);
            }

            // This raises the Port TextChanged handler, which parses 5000 back and builds the
            // first TCP description text.
            textBox_connectionPortGPRS_Port.Text = connectionPortGPRS.Port.ToString();
            
            connectionPortGPRS.ConnectionStatusChangeEvent += new ConnectionPort.ConnectionStatusChangeEventHandler(onConnectionStatusChange);

            connectionPortDummy = new ConnectionPortDummy();
            connectionPortDummy.MaxLength = 1024;

            comboBox_connectionType.Items.Add(connectionPortDummy);

            connectionPortDummy.ConnectionStatusChangeEvent += new ConnectionPort.ConnectionStatusChangeEventHandler(onConnectionStatusChange);

            // TCP is the default. TabPageSettingsSet sets combo index 1, whose
            // SelectedIndexChanged reassigns the same port and calls TabPageSettingsSet again;
            // that second call changes no index, so the chain stops.
            connectionPort = connectionPortGPRS;
            TabPageSettingsSet();

            // Ticks every 5 s, but cycleSendTimer_Elapsed sends only after more than 15 s without
            // a send, so one keep-alive goes out roughly every 15 to 20 s of silence.
            cycleSendTimer = new System.Timers.Timer(5000);
            cycleSendTimer.AutoReset = true;
            cycleSendTimer.Elapsed += new ElapsedEventHandler(cycleSendTimer_Elapsed);
            cycleSendTimer.Stop();
            
            // First fill from the firmware files DeviceXML already has, before the timed online
            // check.
            ResetFirmwareList();

            czekacz = new Waiter();
            // OnExit is a static event, subscribed once here.
            Waiter.OnExit += new Waiter.OnExitHandler(Waiter_OnExit);
            
            updater = new Updater();
            updater.DiscovererCompleteEvent += new Updater.DiscovererCompleteEventHandler(onDiscoverComplete);
            updater.UpdateErrorEvent += new Updater.UpdateErrorEventHandler(onUpdateError);
            updater.DiscovererDoneEvent += new Updater.DiscovererDoneHandler(onDiscovererDone);
            updater.UpdateCompleteEvent += new Updater.UpdateCompleteEventHandler(updater_UpdateCompleteEvent);

            // Discovery stays disabled until onConnectionStatusChange reports a connection.
            button_systemStructure.Enabled = false;
            
            memoryViewer = new MemoryViewer();
            // Index 0 selects Code memory and, below, the Dec view; Load stays disabled until a
            // device is chosen in the tree.
            comboBox_memoryViewerType.SelectedIndex = 0;
            textBox_memoryViewerAddress.Text = "0";
            textBox_memoryViewerLength.Text = "0";
            comboBox_memoryViewerViewType.SelectedIndex = 0;
            button_memoryViewerLoad.Enabled = false;

            memoryViewer.MemoryReadComplete += new MemoryViewer.MemoryReadCompleteHandler(onMemoryReadComplete);
            memoryViewer.MemoryWriteComplete += new MemoryViewer.MemoryWriteCompleteHandler(onMemoryWriteComplete);

            firmwareCheckTimer = new System.Timers.Timer(3000);
            firmwareCheckTimer.AutoReset = false;
            firmwareCheckTimer.Elapsed += new ElapsedEventHandler(firmwareCheckTimer_Elapsed);
            firmwareCheckTimer.Start();
        }
        private void Waiter_OnExit(object source, bool forcedExit)
        {
            this.BringToFront();
        }

        private void updater_UpdateCompleteEvent(object source, bool[] updateResults)
        {
            // Walks backwards so each RemoveAt leaves the indexes still to visit unchanged. Result
            // i belongs to queue entry i, the order button_updateStart_Click passed; for example,
            // [true, false, true] over three entries removes index 2 then 0, leaving the middle
            // device queued. The Count guard skips results beyond a list that has since shrunk.
            for (int i = updateResults.Length - 1; i >= 0; i--)
            {
                if (updateResults[i] && i < listBox_updateList.Items.Count)
                {
                    listBox_updateList.Items.RemoveAt(i);
                }
            } 
        }

        private void serialPortTimer_Tick(object sender, EventArgs e)
        {
            SerialPortsRefresh();
        }
        private void ResetFirmwareList()
        {
            // The list is rebuilt from scratch, and every file is added already checked.
            FirmwareFile[] ffs = DeviceXML.GetFirmwareFiles();
            checkedListBox_firmwareAvailable.Items.Clear();
            foreach (FirmwareFile ff in ffs)
            {
                checkedListBox_firmwareAvailable.Items.Add(ff, true);
            }
        }
        private void cycleSendTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Runs on a pool thread. A keep-alive is sent only when the port is open, is of
                // the TCP port's type and has been idle for more than 15000 ms;
                // WaitForSendComplete blocks this pool thread, not the UI.
                if ((connectionPort.IsOpen) && (connectionPort.LastSendTime > 15000) && (connectionPort.GetType() == connectionPortGPRS.GetType())) //tylko dla gprs i gdy od ostatniego sendu upłynęło już co najmniej 15 sekund
                {
                    MemoryStream ms = new MemoryStream();
                    ms.WriteByte(0x66); //komenda 102
                    ms.WriteByte(0xAA); //zapytanie systemowe, ciąg 0xAA
                    Trace.Debug("Wysyłanie cykliczne");
                    connectionPort.Send(ms);
                    connectionPort.WaitForSendComplete();
                }
                else if (!connectionPort.IsOpen)
                {
                    Trace.Debug("Próba wysłania cyklicznego, ale połączenie zamknięte");
                }
            }
            catch (Exception ex)
            {
                Trace.Error(ex.Message);
            }
        }
        ~Form_main()
        {
            // Runs on the finalizer thread at an unspecified time; Console.Out is restored before
            // the redirect is closed, so no later Console write reaches a closed writer.
            Console.SetOut(ConsoleWriter);
            RedirConsole.Close();
        }
        
        private void onDiscoverComplete(object source)
        {
            // Ends the wait dialog opened by button_systemStructure_Click.
            Waiter.Done();
            Trace.ImportantInfo("Pobieranie struktury systemu zakończone");
        }
        public void onUpdateError(object source, string errorMsg)
        {
            Trace.Error("Błąd aktualizacji: " + errorMsg);
        }
        private void onDiscovererDone(object source, Device[] devices)
        {
            foreach(Device dev in devices)
            {
                // The parent key is the parent ID in uppercase hex without padding; for example,
                // 6699 gives "1A2B".
                drzewko.Add(dev, dev.about.ID_of_parent.ToString("X")); //SN dzieci odczytuje w HEX
            }
        }

        private void button_firmwareDeleteSelected_Click(object sender, EventArgs e)
        {
            
        }

        private void drzewko_ObjectSelected(object sender, ObjSelectedArgs e)
        {
            Device sel_dev = (Device)e.obj;
            // No selection leaves the fields, context menu and memory viewer binding as they were.
            if (sel_dev == null)
                return;
            
            textBox_deviceID.Text = sel_dev.about.ID.ToString("X");
            textBox_deviceType.Text = sel_dev.about.name;

            textBox_deviceVersion.BackColor = textBox_deviceVersion.BackColor;
            // The version must start with "V " and have at least one more character: "V 1.05"
            // shows "1.05", while "V " alone or "1.05" shows the red damaged-firmware text.
            if ((sel_dev.about.version_main.Length > 2) && (sel_dev.about.version_main[0] == 'V') && (sel_dev.about.version_main[1] == ' '))
            {
                textBox_deviceVersion.ForeColor = Color.Black; //standard
                textBox_deviceVersion.Text = sel_dev.about.version_main.Substring(2);
            }
            else 
            {
                textBox_deviceVersion.ForeColor = Color.Red;
                textBox_deviceVersion.Text = "Uszkodzone oprogramowanie!";
            }

            /**** menu kontekstowe wyboru opcji ******/
            FirmwareFile[] fw = DeviceXML.GetFirmwareFiles(sel_dev.about.type);
            // The menu is rebuilt on every selection, so its entries always match the selected
            // device's type; the handlers fetch the selected tree object again when clicked.
            contextMenuStrip_deviceTreeSelect.Items.Clear();
            
            ToolStripMenuItem item = null;
            foreach (FirmwareFile fw_file in fw)
            {
                item = new ToolStripMenuItem();
                item.Text = "Aktualizuj do " + fw_file.version;
                item.Click += new EventHandler(ToolStripMenuItem_update_Click);
                item.Tag = fw_file;
                contextMenuStrip_deviceTreeSelect.Items.Add(item);
            }

            // The settings entries appear only for types with a non-zero settings size, and that
            // same size sets the length read and written.
            if (DeviceXML.GetDataSettingsSize(sel_dev.about.type) > 0)
            {
                item = new ToolStripMenuItem();
                item.Text = "Pobierz ustawienia";
                item.Click += new EventHandler(ToolStripMenuItem_read_settings_Click);
                contextMenuStrip_deviceTreeSelect.Items.Add(item);

                item = new ToolStripMenuItem();
                item.Text = "Wgraj ustawienia";
                item.Click += new EventHandler(ToolStripMenuItem_write_settings_Click);
                contextMenuStrip_deviceTreeSelect.Items.Add(item);
            }

            contextMenuStrip_deviceTreeSelect.Items.Add(new ToolStripSeparator()); //dodaj separator
            
            item = new ToolStripMenuItem();
            item.Text = "Usuń z listy";
            item.Click += new EventHandler(ToolStripMenuItem_delete_Click);
            contextMenuStrip_deviceTreeSelect.Items.Add(item);

            item = new ToolStripMenuItem();
            item.Text = "Zakończ tryb aktualizacji";
            item.Click += new EventHandler(ToolStripMenuItem_jump_main_Click);
            contextMenuStrip_deviceTreeSelect.Items.Add(item);

            item = new ToolStripMenuItem();
            item.Text = "Usuń wszystkie";
            item.Click += new EventHandler(ToolStripMenuItem_delete_all_Click);
            contextMenuStrip_deviceTreeSelect.Items.Add(item);

            // Binds the viewer to this device; from now on Load reads from it.
            memoryViewer.Device = sel_dev;
            button_memoryViewerLoad.Enabled = true;
        }
        private void ToolStripMenuItem_read_settings_Click(object sender, EventArgs e)
        {
            if (!isPortOpen)
            {
                MessageBox.Show("Brak połączenia z systemem.", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Device sel_dev = (Device)drzewko.GetSelectedTreeObject();
            if (sel_dev == null)
                return;
            
            // The device name plus a timestamp; the slashes and colon in the timestamp are invalid
            // in Windows file names and become '-'.
            string settingsName = sel_dev.about.name + DateTime.Now.ToString(" (yyyy/MM/dd, HH:mm)");
            char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (char c in invalidFileNameChars)
            {
                settingsName = settingsName.Replace(c, '-');
            }
          
            saveFileDialog_settings.FileName = settingsName;
            if (saveFileDialog_settings.ShowDialog() != DialogResult.OK)
                return;
            
            //test dostępu do pliku
            try
            {
                // Creating and deleting an empty file proves the path is writable before a long
                // device read, so an unusable path fails at once, with no device traffic.
                File.WriteAllText(saveFileDialog_settings.FileName, "");
                File.Delete(saveFileDialog_settings.FileName);
            }
            catch (Exception ex)
            {
                Trace.Error("Błąd zapisu do pliku: " + ex.Message);
                return;
            }
            
            bool fastMode = false;
            // Fast mode applies only to devices whose parent is Command.ID_PC; for the others
            // settingsFastModeDevice is stored as null, and completion leaves fast mode alone.
            if (sel_dev.about.ID_of_parent == Command.ID_PC)
            {
                fastMode = true;
                Command.SetFastMode(true, sel_dev);
            }

            // Must be set before GetMemory starts, because the completion handler reads it to
            // choose the file branch.
            memoryReadIsReadingSettingsToFile = true;
	        // The wait dialog is shown only when GetMemory returns false. SetFastMode(false) runs
	        // in onMemoryReadComplete, once the worker has left the bus, or at once when GetMemory
	        // returns true.
	        if (!memoryViewer.GetMemory(bcmem_check_t.BCMEM_CHECK_TYPE_DATA, 0, (uint)DeviceXML.GetDataSettingsSize(sel_dev.about.type)))
	        {
	            // Stored before ShowDialog, which blocks until onMemoryReadComplete calls
	            // Waiter.Done, and that handler reads this field.
	            settingsFastModeDevice = fastMode ? sel_dev : null;
	            czekacz.ShowDialog();
	        }
            else if (fastMode)
                Command.SetFastMode(false, sel_dev);
        }
        private void ToolStripMenuItem_write_settings_Click(object sender, EventArgs e)
        {
            if (!isPortOpen)
            {
                MessageBox.Show("Brak połączenia z systemem.", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Device sel_dev = (Device)drzewko.GetSelectedTreeObject();
            if (sel_dev == null)
                return;

            if (openFileDialog_settings.ShowDialog() != DialogResult.OK)
                return;
            
            // Only Yes continues; No and Cancel both abort before the file is read.
            if (MessageBox.Show("Rozpoczęcie tej operacji spowoduje nadpisanie istniejących w systemie ustawień.\nCzy na pewno chcesz kontynuować?", "Uwaga!", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            byte[] buffer;
            try
            {
                buffer = File.ReadAllBytes(openFileDialog_settings.FileName);

            }
            catch (Exception ex)
            {
                Trace.Error("Błąd odczytu z pliku: " + ex.Message);
                return;
            }

            //test długości pliku
            int memsize = DeviceXML.GetDataSettingsSize(sel_dev.about.type);
            // The buffer is made exactly the settings size: with a 256-byte size, a 200-byte file
            // gets bytes 200 to 255 set to 0xFF, and a 300-byte file loses its last 44 bytes.
            if (buffer.Length < memsize)
            {
                byte[] newbuffer = new byte[memsize];
                byte[] remaining = Enumerable.Repeat((byte)0xFF, memsize - buffer.Length).ToArray();

                Array.Copy(buffer, newbuffer, buffer.Length);
                Array.Copy(remaining, 0, newbuffer, buffer.Length, (memsize - buffer.Length));

                buffer = newbuffer;
                Trace.Warning("Zbyt mały plik. Wypełniono pozostałą część ustawień wartościami pustymi.");
            }
            else if (buffer.Length > memsize)
            {
                byte[] newbuffer = new byte[memsize];

                Array.Copy(buffer, newbuffer, memsize);
                buffer = newbuffer;
                Trace.Warning("Zbyt duży plik. Zignorowano obszar wykraczający poza wielkość ustawień urządzenia.");
            }

            bool fastMode = false;
            if (sel_dev.about.ID_of_parent == Command.ID_PC)
            {
                fastMode = true;
                Command.SetFastMode(true, sel_dev);
            }
                

            // This flag sends the write completion to the settings path in onMemoryWriteComplete.
            // The memory viewer's Send button clears it.
            memoryReadIsWritingSettingsToFile = true;
            // As for the read, fast mode goes off in onMemoryWriteComplete when the write started.
            if (!memoryViewer.SendMemory(bcmem_check_t.BCMEM_CHECK_TYPE_DATA, 0, buffer))
            {
                // Stored before the blocking ShowDialog for the same reason as in the read.
                settingsFastModeDevice = fastMode ? sel_dev : null;
                czekacz.ShowDialog();
            }
            else if (fastMode)
                Command.SetFastMode(false, sel_dev);
            
        }

        private void ToolStripMenuItem_jump_main_Click(object sender, EventArgs e)
        {
            Device sel_dev = (Device)drzewko.GetSelectedTreeObject();
            if (sel_dev == null)
                return;

            // On success the tree is emptied; ConnectionPortRequest toggles on isPortOpen, so with
            // a port opened through the Connect button this closes it and unlocks the connection
            // controls.
            if (sel_dev.actions.DoResetAll().success == true)
            {
                drzewko.DelAll();
                if (connectionPort.IsOpen)
                    ConnectionPortRequest();
            }
        }

        private void ToolStripMenuItem_delete_Click(object sender, EventArgs e)
        {
            Device sel_dev = (Device)drzewko.GetSelectedTreeObject();
            if (sel_dev == null)
                return;
            drzewko.Del(sel_dev);
            GC.Collect();
        }

        private void ToolStripMenuItem_delete_all_Click(object sender, EventArgs e)
        {
            drzewko.DelAll();
            GC.Collect();
        }

        private void ToolStripMenuItem_update_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem itemMenu = (ToolStripMenuItem)sender; //pobranie odnosnika na menu
            FirmwareFile item = (FirmwareFile)itemMenu.Tag; //pobranie Taga

            Device sel_dev = (Device)drzewko.GetSelectedTreeObject(); //pobranie wskazanego urzadzenia w drzewie
            if (sel_dev == null)
                return;

            // Removing an earlier entry keeps each device in the queue at most once;
            // SetUpgradeQueue then sets its pending firmware, and the device goes to the end of
            // the queue.
            if (listBox_updateList.Items.Contains(sel_dev)) //jezeli dane urzadzenie jest juz na liscie do aktualizacji, to je usun
                listBox_updateList.Items.Remove(sel_dev);

            sel_dev.SetUpgradeQueue(item); //ustaw jedna pozycje do kolejki do zaleglego updatu
            listBox_updateList.Items.Add(sel_dev);
            // Switches to the queue tab so the user sees the new entry.
            tabControl_main.SelectedTab = tabPage_Update;
        }

        private void button_updateListDelete_Click(object sender, EventArgs e)
        {
            if (listBox_updateList.SelectedIndex < 0)
                return;

            listBox_updateList.Items.RemoveAt(listBox_updateList.SelectedIndex); //usun pozycje o danym indexie
        }

        private void button_updateListUp_Click(object sender, EventArgs e)
        {
            if (listBox_updateList.SelectedIndex < 0)
                return;

            object item = listBox_updateList.SelectedItem;
            // Devices are unique in the queue, so IndexOf finds the selected entry; index 0 is
            // already at the top and is left alone.
            int ind = listBox_updateList.Items.IndexOf(item);
            
            if (ind > 0)
            {
                listBox_updateList.Items.Remove(item);
                listBox_updateList.Items.Insert(ind - 1, item);
                listBox_updateList.SetSelected(ind - 1, true);
            }
        }

        private void button_updateListDown_Click(object sender, EventArgs e)
        {
            if (listBox_updateList.SelectedIndex < 0)
                return;

            object item = listBox_updateList.SelectedItem;
            int ind = listBox_updateList.Items.IndexOf(item);
            int cnt = listBox_updateList.Items.Count;

            // The last entry cannot move down and is left alone.
            if (ind < (cnt - 1))
            {
                listBox_updateList.Items.Remove(item);
                listBox_updateList.Items.Insert(ind + 1, item);
                listBox_updateList.SetSelected(ind + 1, true);
            }
        }

        private void button_updateStart_Click(object sender, EventArgs e)
        {
            if (listBox_updateList.Items.Count == 0)
            {
                MessageBox.Show("Pusta kolejka aktualizacji.\nDodaj do kolejki wybrane urządzenia widoczne w strukturze systemu.", "Błąd aktualizacji", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Builds the device array in displayed order; this is the update order, and
            // updater_UpdateCompleteEvent maps its results back to list indexes by it.
            ArrayList al = new ArrayList(listBox_updateList.Items);
            Device[] devs = new Device[al.Count];
            for (int i = 0; i < al.Count; i++)
                devs[i] = (Device)al[i];

            updater.StartUpdate(devs, connectionPort);
            
            // Blocks in the wait dialog while the updater works on the current port.
            czekacz.ShowDialog();
        }

        private void comboBox_connectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The designer hides this combo; it is driven from the settings tabs and from
            // TabPageSettingsSet.
            connectionPort = (ConnectionPort)comboBox_connectionType.SelectedItem;
            TabPageSettingsSet();
        }

        private void TabPageSettingsSet()
        {
            // The test port matches neither branch, so selecting it leaves both controls
            // unchanged.
            if (connectionPort == connectionPortCOM)
            {
                comboBox_connectionType.SelectedIndex = 0;
                tabControl_ConnectionSettings.SelectedTab = tabPage_ConnectionSettingsCOM;

            }
            else if (connectionPort == connectionPortGPRS)
            {
                comboBox_connectionType.SelectedIndex = 1;
                tabControl_ConnectionSettings.SelectedTab = tabPage_ConnectionSettingsGPRS;
            }

        }
        public void onConnectionStatusChange(object source, bool isConnected)
        {
            // Raised by whichever port changed. It gates the update and discovery buttons and the
            // keep-alive timer, but never touches isPortOpen or the Connect button text, which
            // only ConnectionPortRequest changes.
            if (isConnected)
            {
                button_updateStart.Enabled = true;
                Trace.ImportantInfo("Nastąpiło połączenie");
                cycleSendTimer.Start();
                button_systemStructure.Enabled = true;
            }
            else
            {
                button_updateStart.Enabled = false;
                Trace.Error("Utracono połączenie");
                button_systemStructure.Enabled = false;
                cycleSendTimer.Stop();
            }
        }

        private void ConnectionPortRequest()
        {
            if (isPortOpen)
            {
                try
                {
                    // If Close throws, isPortOpen stays true and the controls stay locked, so the
                    // next click tries to close again.
                    connectionPort.Close();
                    Trace.Info("Zamknięto połączenie: " + connectionPort.ToString());
                    cycleSendTimer.Stop();
                    
                    button_systemStructure.Enabled = false;
                    button_updateStart.Enabled = false;
                    
                    isPortOpen = false;
                    
                    comboBox_connectionType.Enabled = true;
                    groupBox_connectionSettings.Enabled = true;
                    button_connectionConnect.Text = "Połącz";    
                }
                catch (Exception e)
                {
                    Trace.Error(e.Message);
                }
            }
            else
            {
                // Ports that need the client side prepared first ask the user; Cancel aborts
                // before Init.
                if (connectionPort.RequiresClient)
                {
                    if (MessageBox.Show("Przed otwarciem portu należy wprowadzić system Callavia w tryb aktualizacji.\nKliknij OK po wykonaniu tej czynności.", "Uwaga!", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        return;
                }
                try
                {
                    // If Init throws, nothing below runs: isPortOpen stays false and the controls
                    // stay unlocked, so the user can change settings and retry.
                    connectionPort.Init();
                    Trace.Debug("Zainicjalizowano połączenie: " + connectionPort.ToString());

                    isPortOpen = true;

                    comboBox_connectionType.Enabled = false;
                    // Type and settings are locked while open, so the live port cannot be switched
                    // or edited.
                    groupBox_connectionSettings.Enabled  = false;
                    button_connectionConnect.Text = "Rozłącz";    
                }
                catch (Exception e)
                {
                    Trace.Error(e.Message);
                }
            }
        }

        private void button_connectionConnect_Click(object sender, EventArgs e)
        {
            ConnectionPortRequest();
        }
        private void gprsDescriptionRefresh()
        {
            richTextBox_gprsDescription.Clear();
            richTextBox_gprsDescription.SelectionColor = Color.Black;
            richTextBox_gprsDescription.AppendText("W przypadku połączenia z systemem w obrębie sieci lokalnej lub posiadania połączenia przez zewnętrzne IP, należy przy przechodzeniu w tryb aktualizacji wprowadzić na panelu Callavia adres serwera: ");
            richTextBox_gprsDescription.SelectionFont = new Font(richTextBox_gprsDescription.SelectionFont, FontStyle.Bold);
            richTextBox_gprsDescription.AppendText(connectionPortGPRS.IP + ":" + connectionPortGPRS.Port);
            richTextBox_gprsDescription.SelectionFont = new Font(richTextBox_gprsDescription.SelectionFont, FontStyle.Regular);
            richTextBox_gprsDescription.AppendText("\nW przeciwnym wypadku należy zapewnić przekierowanie w sieci ustawionego portu oraz wprowadzić na panelu zewnętrzny adres IP.");
        }

        private void textBox_connectionPortGPRS_IP_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Text that does not parse, such as a half-typed address, is ignored; the port
                // keeps its last valid IP, and the description is not rebuilt.
                connectionPortGPRS.IP = IPAddress.Parse(textBox_connectionPortGPRS_IP.Text);
                gprsDescriptionRefresh();
            }
            catch
            {
            }

        }

        private void tabControl_ConnectionSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tab index 0 (COM) or 1 (TCP) selects the same combo index, whose handler then
            // repoints connectionPort.
            comboBox_connectionType.SelectedIndex = tabControl_ConnectionSettings.SelectedIndex;
        }

        private void textBox_connectionPortGPRS_Port_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Text that int.Parse rejects, such as an empty box during editing, leaves the
                // previous port number and description.
                connectionPortGPRS.Port = int.Parse(textBox_connectionPortGPRS_Port.Text);
                gprsDescriptionRefresh();
            }
            catch
            {
            }
        }

        private void comboBox_ConnectionPortCOMName_TextChanged(object sender, EventArgs e)
        {
            // ComName follows the box text, including an empty name while the list is being
            // refilled.
            connectionPortCOM.ComName = comboBox_ConnectionPortCOMName.Text;
        }

        private void Form_main_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closes only the port that is current when the window closes.
            if (connectionPort != null)
                connectionPort.Close();
 
        }

        private void zakończToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void oProgramieToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Timeout 0 means the About splash stays until the user closes it.
            StartSplashScreen(0);
        }

        /// <summary>
        /// Fills existing rows: each row gets its address in the first cell and four bytes after
        /// it, the address starting at memoryViewer.GetAddress and rising by 4 per row. For
        /// example, 6 bytes from 0x100 give "0x100" with bytes 0 to 3, then "0x104" with bytes 4
        /// and 5 and two blank read-only cells.
        /// </summary>
        private void memoryViewerRefresh(byte[] dataView)
        {
            int counter = 0;
            bool addressAdded = true;

            uint address = memoryViewer.GetAddress();

            foreach (DataGridViewRow row in pamiec_dataGridView.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    if (addressAdded)
                    {
                        // The address is in hex with a "0x" prefix and no padding, and is never
                        // editable.
                        cell.Value = "0x" + address.ToString("X");
                        cell.ReadOnly = true;
                        address += 4;
                        addressAdded = false;
                    }
                    else if (counter < dataView.Length)
                    {
                        switch (comboBox_memoryViewerViewType.SelectedIndex)
                        {
                            // Only the decimal view is editable, so CellEndEdit, which parses
                            // decimal, never receives hex or ASCII text.
                            case 0:
                                cell.Value = dataView[counter].ToString();
                                cell.ReadOnly = false;
                                if (cell.Style.BackColor != changedCellColor)
                                    cell.Style.ForeColor = Color.Black;
                                break;
                            case 1:
                                cell.Value = dataView[counter].ToString("X2");
                                cell.ReadOnly = true;
                                if (cell.Style.BackColor != changedCellColor)
                                    cell.Style.ForeColor = Color.DarkBlue;
                                break;
                            case 2:
                                // Each byte is decoded alone with ASCII; bytes above 0x7F show as
                                // '?'.
                                cell.Value = Encoding.ASCII.GetString(dataView, counter, 1);
                                cell.ReadOnly = true;
                                if (cell.Style.BackColor != changedCellColor)
                                    cell.Style.ForeColor = Color.Purple;
                                break;
                            // With no view selected (index -1) the refresh throws.
                            default:
                                throw new Exception("Niepoprawny typ wyświetlania");
                        }
                        counter++;
                    }
                    else
                    {
                        cell.Value = "";
                        cell.ReadOnly = true;

                    }
                }
                // The next cell visited begins a new row, so it gets an address.
                addressAdded = true;
            }
        }
        /// <summary>
        /// A lowercase "0x" prefix selects hex, and anything else is read as decimal; any text that
        /// fails or overflows gives 0. "0x1F" and "31" both give 31, while "0X1F", "-5" and "0x"
        /// give 0.
        /// </summary>
        private uint getNumber(string s)
        {
            NumberStyles Style;
            string rest;

            if (s.Length > 1 && s[0] == '0' && s[1] == 'x')
            {
                Style = NumberStyles.HexNumber;
                rest = s.Substring(2);
            }
            else
            {
                Style = NumberStyles.Integer;
                rest = s;
            }

            UInt32 result;
            if (!UInt32.TryParse(rest, Style, NumberFormatInfo.InvariantInfo, out result))
                result = 0;

            return result;
        }
        private void button_memoryViewerLoad_Click(object sender, EventArgs e)
        {
            try
            {
                uint address = getNumber(textBox_memoryViewerAddress.Text);
                uint length = getNumber(textBox_memoryViewerLength.Text);
                bcmem_check_t t; 

                switch (comboBox_memoryViewerType.SelectedIndex)
                {
                    case 0:
                        t = bcmem_check_t.BCMEM_CHECK_TYPE_CODE;
                        break;
                    case 1:
                        t = bcmem_check_t.BCMEM_CHECK_TYPE_DATA;
                        break;
                    case 2:
                        t = bcmem_check_t.BCMEM_CHECK_TYPE_RAM;
                        break;
                    default:
                        throw new Exception("Nieznany typ pamięci");
                }
                pamiec_dataGridView.ForeColor = Color.Gray;
                // Cleared so the completion fills the grid rather than a settings file; the grid
                // turns gray and Load stays disabled until onMemoryReadComplete re-enables it.
                memoryReadIsReadingSettingsToFile = false;
                memoryViewer.GetMemory(t, address, length);		
                button_memoryViewerLoad.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void onMemoryReadComplete(object source, bool isError)
        {
            if (memoryReadIsReadingSettingsToFile)
            {
                // Settings branch: close the wait dialog first, then end fast mode for the device
                // stored when the read started.
                Waiter.Done();
                if (settingsFastModeDevice != null)
                    Command.SetFastMode(false, settingsFastModeDevice);
                if (isError)
                {
                    try
                    {
                        // On a failed read any file at the chosen path is removed, and failures to
                        // delete are ignored.
                        File.Delete(saveFileDialog_settings.FileName);
                    }
                    catch
                    {
                    }
                    return;
                }
		
                byte[] newSettings = memoryViewer.GetMemory();

	            try 
	            {
                    // The bytes are saved exactly as read, with no header.
                    File.WriteAllBytes(saveFileDialog_settings.FileName, newSettings);
                    Trace.ImportantInfo("Pobrano ustawienia z: " + memoryViewer.Device.about.name + " i zapisano je do pliku: " + saveFileDialog_settings.FileName);
	            }
	            catch (Exception ex)
	            {
                    Trace.Error("Błąd zapisu do pliku: " + ex.Message);
                    return;
	            }
            }
            else
            {
                // Viewer branch: Load is re-enabled even when the read failed.
                button_memoryViewerLoad.Enabled = true;

                if (isError)
                    return;

                byte[] memory_dump = memoryViewer.GetMemory();
                // Clearing the rows also drops the changed-cell marks left from the previous read.
                pamiec_dataGridView.Rows.Clear();
                pamiec_dataGridView.ForeColor = Color.Black;
                if (memory_dump != null)
                {
                    if(memory_dump.Length > 0)
                        pamiec_dataGridView.Rows.Add((memory_dump.Length - 1) / 4 + 1);//Tworzy odpowiednią ilość wierszy w zależności od wielkości pobranego bufora
                    memoryViewerRefresh(memory_dump);
                }
            }
        }
        public void onMemoryWriteComplete(object source, bool isError)
        {
            if (memoryReadIsWritingSettingsToFile)
            {
                // Mirrors the read: close the wait dialog, then end fast mode if the write enabled
                // it.
                Waiter.Done();
                if (settingsFastModeDevice != null)
                    Command.SetFastMode(false, settingsFastModeDevice);
                if (isError)
                    return;

                Trace.ImportantInfo("Wgrano ustawienia z pliku: " + openFileDialog_settings.FileName + " do: " + memoryViewer.Device.about.name);
            }
            else
            {
                // Re-enables Send, which button_memoryViewerSend_Click disabled.
                button_memoryViewerSend.Enabled = true;
            }
        }
        private void comboBox_memoryViewerViewType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Re-renders the last bytes read in the new format without another device read; cells
            // marked as changed keep their text colour.
            byte[] memory = memoryViewer.GetMemory();
            memoryViewerRefresh(memory);
        }

        private void pamiec_dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == 0) //edytowano adres
                return;

            // Column 1 to 4 is the byte within the row; for example, row 2, column 3 gives 3 - 1 +
            // 4 * 2 = 10. Offsets past the read length, the blank tail cells, are ignored.
            int offset = e.ColumnIndex - 1 + 4 * e.RowIndex;
            if (offset >= (long)memoryViewer.GetLength())
                return;

            byte b = memoryViewer.GetMemory(offset);

            string s;
            if ((pamiec_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null))
                s = pamiec_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            else
                s = b.ToString();

            byte new_b;
            // Text that byte.TryParse rejects, such as "300" or "abc", yields 0, which is written
            // back into the cell.
            byte.TryParse(s, out new_b);

            pamiec_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = new_b;

            // Stored when the value differs, or when the cell is already marked: once marked, a
            // cell stays marked and every later edit to it is stored.
            if ((new_b != b) || (pamiec_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor == changedCellColor))
            {
                memoryViewer.SetMemory(offset, new_b);
                pamiec_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = changedCellColor;
            }
            else
            {
                pamiec_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = Color.Black;
            }


        }

        private void button_memoryViewerSend_Click(object sender, EventArgs e)
        {
            button_memoryViewerSend.Enabled = false;
            // As for the load, the completion goes to the viewer instead of the settings path.
            memoryReadIsWritingSettingsToFile = false;
            // Sends the viewer's buffer, edits included, to the bound device.
            memoryViewer.SendMemory();
        }

        private void button_cleanConsole_Click(object sender, EventArgs e)
        {
            RedirConsole.Clear();
        }

        private void btn_copy_Click(object sender, EventArgs e)
        {
            // Copies the plain text only; the formatting stays out of the clipboard.
            if ((richTextBox_console.Text != null) && (richTextBox_console.Text.Length > 0))
                Clipboard.SetText(richTextBox_console.Text);
        }

        private void Form_main_Shown(object sender, EventArgs e)
        {
            // Shown fires after the window is first displayed, so the splash appears over a window
            // that already has its handle; it closes after 3 s.
            StartSplashScreen(3000);
        }

        private void button_systemStructure_Click(object sender, EventArgs e)
        {
            // A true result is treated as a previous discovery still being cancelled, and nothing
            // is cleared.
            if (updater.StartDiscovery(connectionPort))
            {
                MessageBox.Show("Trwa anulowanie poprzedniej operacji pobierania struktury.\nProszę spróbować ponownie za chwilę.", "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The queue is emptied along with the tree, because queued devices belong to the old
            // structure; onDiscovererDone refills the tree, and onDiscoverComplete closes the
            // dialog.
            listBox_updateList.Items.Clear();
            drzewko.DelAll();
            czekacz.ShowDialog();
        }

        private void pomocProgramuToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // A relative path, resolved against the process's current directory.
                System.Diagnostics.Process.Start(@"pomoc.html");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Błąd otwarcia pliku pomocy", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button_saveLog_Click(object sender, EventArgs e)
        {
            if ((richTextBox_console.Text != null) && (richTextBox_console.Text.Length > 0))
            {
                // The timestamp's slashes and colons are invalid in file names and become '-'.
                string logName = "ralralor-" + DateTime.Now.ToString("yyyy/MM/dd,HH:mm:ss");
                char[] invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                foreach (char c in invalidFileNameChars)
                {
                    logName = logName.Replace(c, '-');
                }
                saveFileDialog_logs.FileName = logName;
                if (saveFileDialog_logs.ShowDialog() == DialogResult.OK)
                {
                    // Saved as RTF, so the console's colours and fonts are kept.
                    File.WriteAllText(saveFileDialog_logs.FileName, richTextBox_console.Rtf);
                }

            }
        }

        private void checkBox_showDebugs_CheckedChanged(object sender, EventArgs e)
        {
            // Switches detailed messages on or off immediately, for all later output.
            Trace.DebugAllowed = checkBox_showDebugs.Checked;
        }
    }
}
