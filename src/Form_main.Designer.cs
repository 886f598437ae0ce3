namespace RalraLor
{
    partial class Form_main
    {
        /// <summary>
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Wyczyść wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzalne zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
            // Only disposes the designer components; the connection port is closed in FormClosed
            // instead.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kod generowany przez Projektanta formularzy systemu Windows

        /// <summary>
        /// Metoda wymagana do obsługi projektanta — nie należy modyfikować
        /// jej zawartości w edytorze kodu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_main));
            this.contextMenuStrip_deviceTreeSelect = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mainContainer = new System.Windows.Forms.SplitContainer();
            this.topContainer = new System.Windows.Forms.SplitContainer();
            this.drzewko = new RalraLor.NXTree();
            this.tabControl_main = new System.Windows.Forms.TabControl();
            this.tabPage_mainConnection = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button_connectionConnect = new System.Windows.Forms.Button();
            this.button_systemStructure = new System.Windows.Forms.Button();
            this.groupBox_connectionSettings = new System.Windows.Forms.GroupBox();
            this.tabControl_ConnectionSettings = new System.Windows.Forms.TabControl();
            this.tabPage_ConnectionSettingsCOM = new System.Windows.Forms.TabPage();
            this.comboBox_ConnectionPortCOMName = new System.Windows.Forms.ComboBox();
            this.label_ConnectionPortCOMName = new System.Windows.Forms.Label();
            this.tabPage_ConnectionSettingsGPRS = new System.Windows.Forms.TabPage();
            this.richTextBox_gprsDescription = new System.Windows.Forms.RichTextBox();
            this.label_ConnectionPortGPRS_Port = new System.Windows.Forms.Label();
            this.label_ConnectionPortGPRS_IP = new System.Windows.Forms.Label();
            this.textBox_connectionPortGPRS_Port = new System.Windows.Forms.TextBox();
            this.textBox_connectionPortGPRS_IP = new System.Windows.Forms.TextBox();
            this.tabPage_ConnectionSettingsDummy = new System.Windows.Forms.TabPage();
            this.comboBox_connectionType = new System.Windows.Forms.ComboBox();
            this.tabPage_mainSystem = new System.Windows.Forms.TabPage();
            this.groupBox_device = new System.Windows.Forms.GroupBox();
            this.tabControl_device = new System.Windows.Forms.TabControl();
            this.tabPage_deviceFirmware = new System.Windows.Forms.TabPage();
            this.textBox_deviceVersion = new System.Windows.Forms.TextBox();
            this.label_deviceVersion = new System.Windows.Forms.Label();
            this.label_deviceType = new System.Windows.Forms.Label();
            this.textBox_deviceType = new System.Windows.Forms.TextBox();
            this.textBox_deviceID = new System.Windows.Forms.TextBox();
            this.label_deviceID = new System.Windows.Forms.Label();
            this.tabPage_deviceSettings = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pamiec_dataGridView = new System.Windows.Forms.DataGridView();
            this.ColumnAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_0 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button_memoryViewerSend = new System.Windows.Forms.Button();
            this.comboBox_memoryViewerViewType = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.button_memoryViewerLoad = new System.Windows.Forms.Button();
            this.textBox_memoryViewerLength = new System.Windows.Forms.TextBox();
            this.textBox_memoryViewerAddress = new System.Windows.Forms.TextBox();
            this.comboBox_memoryViewerType = new System.Windows.Forms.ComboBox();
            this.tabPage_Update = new System.Windows.Forms.TabPage();
            this.button_updateListDelete = new System.Windows.Forms.Button();
            this.button_updateListDown = new System.Windows.Forms.Button();
            this.button_updateListUp = new System.Windows.Forms.Button();
            this.button_updateStart = new System.Windows.Forms.Button();
            this.listBox_updateList = new System.Windows.Forms.ListBox();
            this.tabPage_mainFirmware = new System.Windows.Forms.TabPage();
            this.checkedListBox_firmwareAvailable = new System.Windows.Forms.CheckedListBox();
            this.splitContainer_konsola = new System.Windows.Forms.SplitContainer();
            this.richTextBox_console = new System.Windows.Forms.RichTextBox();
            this.checkBox_showDebugs = new System.Windows.Forms.CheckBox();
            this.button_saveLog = new System.Windows.Forms.Button();
            this.btn_copy = new System.Windows.Forms.Button();
            this.button_cleanConsole = new System.Windows.Forms.Button();
            this.totalContainer = new System.Windows.Forms.ToolStripContainer();
            this.status_statusStrip = new System.Windows.Forms.StatusStrip();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.plikToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zakończToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pomocToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pomocProgramuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.oProgramieToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog_logs = new System.Windows.Forms.SaveFileDialog();
            this.saveFileDialog_settings = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog_settings = new System.Windows.Forms.OpenFileDialog();
            this.mainContainer.Panel1.SuspendLayout();
            this.mainContainer.Panel2.SuspendLayout();
            this.mainContainer.SuspendLayout();
            this.topContainer.Panel1.SuspendLayout();
            this.topContainer.Panel2.SuspendLayout();
            this.topContainer.SuspendLayout();
            this.tabControl_main.SuspendLayout();
            this.tabPage_mainConnection.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox_connectionSettings.SuspendLayout();
            this.tabControl_ConnectionSettings.SuspendLayout();
            this.tabPage_ConnectionSettingsCOM.SuspendLayout();
            this.tabPage_ConnectionSettingsGPRS.SuspendLayout();
            this.tabPage_mainSystem.SuspendLayout();
            this.groupBox_device.SuspendLayout();
            this.tabControl_device.SuspendLayout();
            this.tabPage_deviceFirmware.SuspendLayout();
            this.tabPage_deviceSettings.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pamiec_dataGridView)).BeginInit();
            this.tabPage_Update.SuspendLayout();
            this.tabPage_mainFirmware.SuspendLayout();
            this.splitContainer_konsola.Panel1.SuspendLayout();
            this.splitContainer_konsola.Panel2.SuspendLayout();
            this.splitContainer_konsola.SuspendLayout();
            this.totalContainer.BottomToolStripPanel.SuspendLayout();
            this.totalContainer.ContentPanel.SuspendLayout();
            this.totalContainer.TopToolStripPanel.SuspendLayout();
            this.totalContainer.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip_deviceTreeSelect
            // 
            this.contextMenuStrip_deviceTreeSelect.Name = "contextMenuStrip1";
            this.contextMenuStrip_deviceTreeSelect.Size = new System.Drawing.Size(61, 4);
            // 
            // mainContainer
            // 
            this.mainContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mainContainer.Location = new System.Drawing.Point(0, 0);
            this.mainContainer.Name = "mainContainer";
            this.mainContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // mainContainer.Panel1
            // 
            this.mainContainer.Panel1.Controls.Add(this.topContainer);
            this.mainContainer.Panel1MinSize = 293;
            // 
            // mainContainer.Panel2
            // 
            this.mainContainer.Panel2.Controls.Add(this.splitContainer_konsola);
            this.mainContainer.Panel2MinSize = 120;
            this.mainContainer.Size = new System.Drawing.Size(908, 528);
            this.mainContainer.SplitterDistance = 293;
            this.mainContainer.TabIndex = 3;
            // 
            // topContainer
            // 
            this.topContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.topContainer.Location = new System.Drawing.Point(0, 0);
            this.topContainer.MinimumSize = new System.Drawing.Size(908, 293);
            this.topContainer.Name = "topContainer";
            // 
            // topContainer.Panel1
            // 
            this.topContainer.Panel1.Controls.Add(this.drzewko);
            this.topContainer.Panel1MinSize = 200;
            // 
            // topContainer.Panel2
            // 
            this.topContainer.Panel2.Controls.Add(this.tabControl_main);
            this.topContainer.Panel2MinSize = 350;
            this.topContainer.Size = new System.Drawing.Size(908, 293);
            this.topContainer.SplitterDistance = 302;
            this.topContainer.TabIndex = 1;
            // 
            // drzewko
            // 
            this.drzewko.AutoSize = true;
            this.drzewko.Dock = System.Windows.Forms.DockStyle.Fill;
            this.drzewko.Location = new System.Drawing.Point(0, 0);
            this.drzewko.Name = "drzewko";
            this.drzewko.RMB_Menu = this.contextMenuStrip_deviceTreeSelect;
            this.drzewko.Size = new System.Drawing.Size(302, 293);
            this.drzewko.TabIndex = 3;
            this.drzewko.ObjectSelected += new RalraLor.ObjSelectedEventHandler(this.drzewko_ObjectSelected);
            // 
            // tabControl_main
            // 
            this.tabControl_main.Controls.Add(this.tabPage_mainConnection);
            this.tabControl_main.Controls.Add(this.tabPage_mainSystem);
            this.tabControl_main.Controls.Add(this.tabPage_Update);
            this.tabControl_main.Controls.Add(this.tabPage_mainFirmware);
            this.tabControl_main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl_main.Location = new System.Drawing.Point(0, 0);
            this.tabControl_main.Name = "tabControl_main";
            this.tabControl_main.SelectedIndex = 0;
            this.tabControl_main.Size = new System.Drawing.Size(602, 293);
            this.tabControl_main.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.tabControl_main.TabIndex = 0;
            // 
            // tabPage_mainConnection
            // 
            this.tabPage_mainConnection.Controls.Add(this.panel1);
            this.tabPage_mainConnection.Controls.Add(this.groupBox_connectionSettings);
            this.tabPage_mainConnection.Controls.Add(this.comboBox_connectionType);
            this.tabPage_mainConnection.Location = new System.Drawing.Point(4, 22);
            this.tabPage_mainConnection.Name = "tabPage_mainConnection";
            this.tabPage_mainConnection.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_mainConnection.Size = new System.Drawing.Size(594, 267);
            this.tabPage_mainConnection.TabIndex = 0;
            this.tabPage_mainConnection.Text = "Połączenie z systemem";
            this.tabPage_mainConnection.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button_connectionConnect);
            this.panel1.Controls.Add(this.button_systemStructure);
            this.panel1.Location = new System.Drawing.Point(3, 232);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(222, 32);
            this.panel1.TabIndex = 5;
            // 
            // button_connectionConnect
            // 
            this.button_connectionConnect.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.button_connectionConnect.Location = new System.Drawing.Point(3, 4);
            this.button_connectionConnect.Name = "button_connectionConnect";
            this.button_connectionConnect.Size = new System.Drawing.Size(75, 23);
            this.button_connectionConnect.TabIndex = 3;
            this.button_connectionConnect.Text = "Połącz";
            this.button_connectionConnect.UseVisualStyleBackColor = true;
            this.button_connectionConnect.Click += new System.EventHandler(this.button_connectionConnect_Click);
            // 
            // button_systemStructure
            // 
            this.button_systemStructure.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.button_systemStructure.Location = new System.Drawing.Point(84, 4);
            this.button_systemStructure.Name = "button_systemStructure";
            this.button_systemStructure.Size = new System.Drawing.Size(100, 23);
            this.button_systemStructure.TabIndex = 4;
            this.button_systemStructure.Text = "Struktura systemu";
            this.button_systemStructure.UseVisualStyleBackColor = true;
            this.button_systemStructure.Click += new System.EventHandler(this.button_systemStructure_Click);
            // 
            // groupBox_connectionSettings
            // 
            this.groupBox_connectionSettings.Controls.Add(this.tabControl_ConnectionSettings);
            this.groupBox_connectionSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox_connectionSettings.Location = new System.Drawing.Point(3, 3);
            this.groupBox_connectionSettings.Name = "groupBox_connectionSettings";
            this.groupBox_connectionSettings.Size = new System.Drawing.Size(588, 227);
            this.groupBox_connectionSettings.TabIndex = 2;
            this.groupBox_connectionSettings.TabStop = false;
            this.groupBox_connectionSettings.Text = "Ustawienia połączenia";
            // 
            // tabControl_ConnectionSettings
            // 
            this.tabControl_ConnectionSettings.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControl_ConnectionSettings.Controls.Add(this.tabPage_ConnectionSettingsCOM);
            this.tabControl_ConnectionSettings.Controls.Add(this.tabPage_ConnectionSettingsGPRS);
            this.tabControl_ConnectionSettings.Controls.Add(this.tabPage_ConnectionSettingsDummy);
            this.tabControl_ConnectionSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl_ConnectionSettings.Location = new System.Drawing.Point(3, 16);
            this.tabControl_ConnectionSettings.Name = "tabControl_ConnectionSettings";
            this.tabControl_ConnectionSettings.SelectedIndex = 0;
            this.tabControl_ConnectionSettings.Size = new System.Drawing.Size(582, 208);
            this.tabControl_ConnectionSettings.TabIndex = 2;
            this.tabControl_ConnectionSettings.SelectedIndexChanged += new System.EventHandler(this.tabControl_ConnectionSettings_SelectedIndexChanged);
            // 
            // tabPage_ConnectionSettingsCOM
            // 
            this.tabPage_ConnectionSettingsCOM.Controls.Add(this.comboBox_ConnectionPortCOMName);
            this.tabPage_ConnectionSettingsCOM.Controls.Add(this.label_ConnectionPortCOMName);
            this.tabPage_ConnectionSettingsCOM.Location = new System.Drawing.Point(4, 25);
            this.tabPage_ConnectionSettingsCOM.Name = "tabPage_ConnectionSettingsCOM";
            this.tabPage_ConnectionSettingsCOM.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_ConnectionSettingsCOM.Size = new System.Drawing.Size(574, 179);
            this.tabPage_ConnectionSettingsCOM.TabIndex = 0;
            this.tabPage_ConnectionSettingsCOM.Text = "Port szeregowy";
            this.tabPage_ConnectionSettingsCOM.UseVisualStyleBackColor = true;
            // 
            // comboBox_ConnectionPortCOMName
            // 
            this.comboBox_ConnectionPortCOMName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_ConnectionPortCOMName.FormattingEnabled = true;
            this.comboBox_ConnectionPortCOMName.Location = new System.Drawing.Point(43, 6);
            this.comboBox_ConnectionPortCOMName.Name = "comboBox_ConnectionPortCOMName";
            this.comboBox_ConnectionPortCOMName.Size = new System.Drawing.Size(121, 21);
            this.comboBox_ConnectionPortCOMName.TabIndex = 2;
            this.comboBox_ConnectionPortCOMName.TextChanged += new System.EventHandler(this.comboBox_ConnectionPortCOMName_TextChanged);
            // 
            // label_ConnectionPortCOMName
            // 
            this.label_ConnectionPortCOMName.AutoSize = true;
            this.label_ConnectionPortCOMName.Location = new System.Drawing.Point(6, 9);
            this.label_ConnectionPortCOMName.Name = "label_ConnectionPortCOMName";
            this.label_ConnectionPortCOMName.Size = new System.Drawing.Size(31, 13);
            this.label_ConnectionPortCOMName.TabIndex = 1;
            this.label_ConnectionPortCOMName.Text = "COM";
            // 
            // tabPage_ConnectionSettingsGPRS
            // 
            this.tabPage_ConnectionSettingsGPRS.Controls.Add(this.richTextBox_gprsDescription);
            this.tabPage_ConnectionSettingsGPRS.Controls.Add(this.label_ConnectionPortGPRS_Port);
            this.tabPage_ConnectionSettingsGPRS.Controls.Add(this.label_ConnectionPortGPRS_IP);
            this.tabPage_ConnectionSettingsGPRS.Controls.Add(this.textBox_connectionPortGPRS_Port);
            this.tabPage_ConnectionSettingsGPRS.Controls.Add(this.textBox_connectionPortGPRS_IP);
            this.tabPage_ConnectionSettingsGPRS.Location = new System.Drawing.Point(4, 25);
            this.tabPage_ConnectionSettingsGPRS.Name = "tabPage_ConnectionSettingsGPRS";
            this.tabPage_ConnectionSettingsGPRS.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_ConnectionSettingsGPRS.Size = new System.Drawing.Size(574, 179);
            this.tabPage_ConnectionSettingsGPRS.TabIndex = 1;
            this.tabPage_ConnectionSettingsGPRS.Text = "TCP/IP";
            this.tabPage_ConnectionSettingsGPRS.UseVisualStyleBackColor = true;
            // 
            // richTextBox_gprsDescription
            // 
            this.richTextBox_gprsDescription.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox_gprsDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox_gprsDescription.Location = new System.Drawing.Point(11, 58);
            this.richTextBox_gprsDescription.Name = "richTextBox_gprsDescription";
            this.richTextBox_gprsDescription.Size = new System.Drawing.Size(421, 115);
            this.richTextBox_gprsDescription.TabIndex = 6;
            this.richTextBox_gprsDescription.Text = "";
            // 
            // label_ConnectionPortGPRS_Port
            // 
            this.label_ConnectionPortGPRS_Port.AutoSize = true;
            this.label_ConnectionPortGPRS_Port.Location = new System.Drawing.Point(8, 35);
            this.label_ConnectionPortGPRS_Port.Name = "label_ConnectionPortGPRS_Port";
            this.label_ConnectionPortGPRS_Port.Size = new System.Drawing.Size(26, 13);
            this.label_ConnectionPortGPRS_Port.TabIndex = 5;
            this.label_ConnectionPortGPRS_Port.Text = "Port";
            // 
            // label_ConnectionPortGPRS_IP
            // 
            this.label_ConnectionPortGPRS_IP.AutoSize = true;
            this.label_ConnectionPortGPRS_IP.Location = new System.Drawing.Point(8, 9);
            this.label_ConnectionPortGPRS_IP.Name = "label_ConnectionPortGPRS_IP";
            this.label_ConnectionPortGPRS_IP.Size = new System.Drawing.Size(17, 13);
            this.label_ConnectionPortGPRS_IP.TabIndex = 4;
            this.label_ConnectionPortGPRS_IP.Text = "IP";
            // 
            // textBox_connectionPortGPRS_Port
            // 
            this.textBox_connectionPortGPRS_Port.Location = new System.Drawing.Point(40, 32);
            this.textBox_connectionPortGPRS_Port.Name = "textBox_connectionPortGPRS_Port";
            this.textBox_connectionPortGPRS_Port.Size = new System.Drawing.Size(100, 20);
            this.textBox_connectionPortGPRS_Port.TabIndex = 3;
            this.textBox_connectionPortGPRS_Port.TextChanged += new System.EventHandler(this.textBox_connectionPortGPRS_Port_TextChanged);
            // 
            // textBox_connectionPortGPRS_IP
            // 
            this.textBox_connectionPortGPRS_IP.Enabled = false;
            this.textBox_connectionPortGPRS_IP.Location = new System.Drawing.Point(40, 6);
            this.textBox_connectionPortGPRS_IP.Name = "textBox_connectionPortGPRS_IP";
            this.textBox_connectionPortGPRS_IP.Size = new System.Drawing.Size(100, 20);
            this.textBox_connectionPortGPRS_IP.TabIndex = 2;
            this.textBox_connectionPortGPRS_IP.TextChanged += new System.EventHandler(this.textBox_connectionPortGPRS_IP_TextChanged);
            // 
            // tabPage_ConnectionSettingsDummy
            // 
            this.tabPage_ConnectionSettingsDummy.Location = new System.Drawing.Point(4, 25);
            this.tabPage_ConnectionSettingsDummy.Name = "tabPage_ConnectionSettingsDummy";
            this.tabPage_ConnectionSettingsDummy.Size = new System.Drawing.Size(574, 179);
            this.tabPage_ConnectionSettingsDummy.TabIndex = 2;
            this.tabPage_ConnectionSettingsDummy.Text = "Test";
            this.tabPage_ConnectionSettingsDummy.UseVisualStyleBackColor = true;
            // 
            // comboBox_connectionType
            // 
            this.comboBox_connectionType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.comboBox_connectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_connectionType.FormattingEnabled = true;
            this.comboBox_connectionType.Location = new System.Drawing.Point(538, 241);
            this.comboBox_connectionType.Name = "comboBox_connectionType";
            this.comboBox_connectionType.Size = new System.Drawing.Size(48, 21);
            this.comboBox_connectionType.TabIndex = 1;
            this.comboBox_connectionType.Visible = false;
            this.comboBox_connectionType.SelectedIndexChanged += new System.EventHandler(this.comboBox_connectionType_SelectedIndexChanged);
            // 
            // tabPage_mainSystem
            // 
            this.tabPage_mainSystem.Controls.Add(this.groupBox_device);
            this.tabPage_mainSystem.Location = new System.Drawing.Point(4, 22);
            this.tabPage_mainSystem.Name = "tabPage_mainSystem";
            this.tabPage_mainSystem.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_mainSystem.Size = new System.Drawing.Size(594, 267);
            this.tabPage_mainSystem.TabIndex = 1;
            this.tabPage_mainSystem.Text = "Informacje o urządzeniu";
            this.tabPage_mainSystem.UseVisualStyleBackColor = true;
            // 
            // groupBox_device
            // 
            this.groupBox_device.Controls.Add(this.tabControl_device);
            this.groupBox_device.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox_device.Location = new System.Drawing.Point(3, 3);
            this.groupBox_device.Name = "groupBox_device";
            this.groupBox_device.Size = new System.Drawing.Size(588, 261);
            this.groupBox_device.TabIndex = 0;
            this.groupBox_device.TabStop = false;
            this.groupBox_device.Text = "Urządzenie";
            // 
            // tabControl_device
            // 
            this.tabControl_device.Controls.Add(this.tabPage_deviceFirmware);
            this.tabControl_device.Controls.Add(this.tabPage_deviceSettings);
            this.tabControl_device.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl_device.Location = new System.Drawing.Point(3, 16);
            this.tabControl_device.Name = "tabControl_device";
            this.tabControl_device.SelectedIndex = 0;
            this.tabControl_device.Size = new System.Drawing.Size(582, 242);
            this.tabControl_device.TabIndex = 6;
            // 
            // tabPage_deviceFirmware
            // 
            this.tabPage_deviceFirmware.Controls.Add(this.textBox_deviceVersion);
            this.tabPage_deviceFirmware.Controls.Add(this.label_deviceVersion);
            this.tabPage_deviceFirmware.Controls.Add(this.label_deviceType);
            this.tabPage_deviceFirmware.Controls.Add(this.textBox_deviceType);
            this.tabPage_deviceFirmware.Controls.Add(this.textBox_deviceID);
            this.tabPage_deviceFirmware.Controls.Add(this.label_deviceID);
            this.tabPage_deviceFirmware.Location = new System.Drawing.Point(4, 22);
            this.tabPage_deviceFirmware.Name = "tabPage_deviceFirmware";
            this.tabPage_deviceFirmware.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_deviceFirmware.Size = new System.Drawing.Size(574, 216);
            this.tabPage_deviceFirmware.TabIndex = 0;
            this.tabPage_deviceFirmware.Text = "Oprogramowanie";
            this.tabPage_deviceFirmware.UseVisualStyleBackColor = true;
            // 
            // textBox_deviceVersion
            // 
            this.textBox_deviceVersion.Location = new System.Drawing.Point(79, 71);
            this.textBox_deviceVersion.Name = "textBox_deviceVersion";
            this.textBox_deviceVersion.ReadOnly = true;
            this.textBox_deviceVersion.Size = new System.Drawing.Size(150, 20);
            this.textBox_deviceVersion.TabIndex = 4;
            // 
            // label_deviceVersion
            // 
            this.label_deviceVersion.AutoSize = true;
            this.label_deviceVersion.Location = new System.Drawing.Point(33, 74);
            this.label_deviceVersion.Name = "label_deviceVersion";
            this.label_deviceVersion.Size = new System.Drawing.Size(40, 13);
            this.label_deviceVersion.TabIndex = 5;
            this.label_deviceVersion.Text = "Wersja";
            // 
            // label_deviceType
            // 
            this.label_deviceType.AutoSize = true;
            this.label_deviceType.Location = new System.Drawing.Point(48, 24);
            this.label_deviceType.Name = "label_deviceType";
            this.label_deviceType.Size = new System.Drawing.Size(25, 13);
            this.label_deviceType.TabIndex = 3;
            this.label_deviceType.Text = "Typ";
            // 
            // textBox_deviceType
            // 
            this.textBox_deviceType.Location = new System.Drawing.Point(79, 21);
            this.textBox_deviceType.Name = "textBox_deviceType";
            this.textBox_deviceType.ReadOnly = true;
            this.textBox_deviceType.Size = new System.Drawing.Size(150, 20);
            this.textBox_deviceType.TabIndex = 2;
            // 
            // textBox_deviceID
            // 
            this.textBox_deviceID.Location = new System.Drawing.Point(79, 45);
            this.textBox_deviceID.Name = "textBox_deviceID";
            this.textBox_deviceID.ReadOnly = true;
            this.textBox_deviceID.Size = new System.Drawing.Size(150, 20);
            this.textBox_deviceID.TabIndex = 0;
            // 
            // label_deviceID
            // 
            this.label_deviceID.AutoSize = true;
            this.label_deviceID.Location = new System.Drawing.Point(55, 48);
            this.label_deviceID.Name = "label_deviceID";
            this.label_deviceID.Size = new System.Drawing.Size(18, 13);
            this.label_deviceID.TabIndex = 1;
            this.label_deviceID.Text = "ID";
            // 
            // tabPage_deviceSettings
            // 
            this.tabPage_deviceSettings.Controls.Add(this.splitContainer1);
            this.tabPage_deviceSettings.Location = new System.Drawing.Point(4, 22);
            this.tabPage_deviceSettings.Name = "tabPage_deviceSettings";
            this.tabPage_deviceSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_deviceSettings.Size = new System.Drawing.Size(574, 216);
            this.tabPage_deviceSettings.TabIndex = 1;
            this.tabPage_deviceSettings.Text = "Ustawienia";
            this.tabPage_deviceSettings.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pamiec_dataGridView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.button_memoryViewerSend);
            this.splitContainer1.Panel2.Controls.Add(this.comboBox_memoryViewerViewType);
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Panel2.Controls.Add(this.button_memoryViewerLoad);
            this.splitContainer1.Panel2.Controls.Add(this.textBox_memoryViewerLength);
            this.splitContainer1.Panel2.Controls.Add(this.textBox_memoryViewerAddress);
            this.splitContainer1.Panel2.Controls.Add(this.comboBox_memoryViewerType);
            this.splitContainer1.Size = new System.Drawing.Size(568, 210);
            this.splitContainer1.SplitterDistance = 389;
            this.splitContainer1.TabIndex = 1;
            // 
            // pamiec_dataGridView
            // 
            this.pamiec_dataGridView.AllowUserToAddRows = false;
            this.pamiec_dataGridView.AllowUserToDeleteRows = false;
            this.pamiec_dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.pamiec_dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnAddress,
            this.Column_0,
            this.Column_1,
            this.Column_2,
            this.Column_3});
            this.pamiec_dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pamiec_dataGridView.Location = new System.Drawing.Point(0, 0);
            this.pamiec_dataGridView.Name = "pamiec_dataGridView";
            this.pamiec_dataGridView.Size = new System.Drawing.Size(389, 210);
            this.pamiec_dataGridView.TabIndex = 0;
            this.pamiec_dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.pamiec_dataGridView_CellEndEdit);
            // 
            // ColumnAddress
            // 
            this.ColumnAddress.HeaderText = "Adres";
            this.ColumnAddress.Name = "ColumnAddress";
            // 
            // Column_0
            // 
            this.Column_0.HeaderText = "0";
            this.Column_0.Name = "Column_0";
            this.Column_0.Width = 50;
            // 
            // Column_1
            // 
            this.Column_1.HeaderText = "1";
            this.Column_1.Name = "Column_1";
            this.Column_1.Width = 50;
            // 
            // Column_2
            // 
            this.Column_2.HeaderText = "2";
            this.Column_2.Name = "Column_2";
            this.Column_2.Width = 50;
            // 
            // Column_3
            // 
            this.Column_3.HeaderText = "3";
            this.Column_3.Name = "Column_3";
            this.Column_3.Width = 50;
            // 
            // button_memoryViewerSend
            // 
            this.button_memoryViewerSend.Location = new System.Drawing.Point(97, 108);
            this.button_memoryViewerSend.Name = "button_memoryViewerSend";
            this.button_memoryViewerSend.Size = new System.Drawing.Size(75, 23);
            this.button_memoryViewerSend.TabIndex = 7;
            this.button_memoryViewerSend.Text = "Wyślij";
            this.button_memoryViewerSend.UseVisualStyleBackColor = true;
            this.button_memoryViewerSend.Click += new System.EventHandler(this.button_memoryViewerSend_Click);
            // 
            // comboBox_memoryViewerViewType
            // 
            this.comboBox_memoryViewerViewType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_memoryViewerViewType.FormattingEnabled = true;
            this.comboBox_memoryViewerViewType.Items.AddRange(new object[] {
            "Dec",
            "Hex",
            "ASCII"});
            this.comboBox_memoryViewerViewType.Location = new System.Drawing.Point(3, 186);
            this.comboBox_memoryViewerViewType.Name = "comboBox_memoryViewerViewType";
            this.comboBox_memoryViewerViewType.Size = new System.Drawing.Size(75, 21);
            this.comboBox_memoryViewerViewType.TabIndex = 6;
            this.comboBox_memoryViewerViewType.SelectedIndexChanged += new System.EventHandler(this.comboBox_memoryViewerViewType_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Długość";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Adres";
            // 
            // button_memoryViewerLoad
            // 
            this.button_memoryViewerLoad.Location = new System.Drawing.Point(97, 79);
            this.button_memoryViewerLoad.Name = "button_memoryViewerLoad";
            this.button_memoryViewerLoad.Size = new System.Drawing.Size(75, 23);
            this.button_memoryViewerLoad.TabIndex = 3;
            this.button_memoryViewerLoad.Text = "Odczytaj";
            this.button_memoryViewerLoad.UseVisualStyleBackColor = true;
            this.button_memoryViewerLoad.Click += new System.EventHandler(this.button_memoryViewerLoad_Click);
            // 
            // textBox_memoryViewerLength
            // 
            this.textBox_memoryViewerLength.Location = new System.Drawing.Point(57, 53);
            this.textBox_memoryViewerLength.Name = "textBox_memoryViewerLength";
            this.textBox_memoryViewerLength.Size = new System.Drawing.Size(115, 20);
            this.textBox_memoryViewerLength.TabIndex = 2;
            // 
            // textBox_memoryViewerAddress
            // 
            this.textBox_memoryViewerAddress.Location = new System.Drawing.Point(57, 27);
            this.textBox_memoryViewerAddress.Name = "textBox_memoryViewerAddress";
            this.textBox_memoryViewerAddress.Size = new System.Drawing.Size(115, 20);
            this.textBox_memoryViewerAddress.TabIndex = 1;
            // 
            // comboBox_memoryViewerType
            // 
            this.comboBox_memoryViewerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_memoryViewerType.FormattingEnabled = true;
            this.comboBox_memoryViewerType.Items.AddRange(new object[] {
            "Code",
            "Data",
            "RAM"});
            this.comboBox_memoryViewerType.Location = new System.Drawing.Point(3, 3);
            this.comboBox_memoryViewerType.Name = "comboBox_memoryViewerType";
            this.comboBox_memoryViewerType.Size = new System.Drawing.Size(169, 21);
            this.comboBox_memoryViewerType.TabIndex = 0;
            // 
            // tabPage_Update
            // 
            this.tabPage_Update.Controls.Add(this.button_updateListDelete);
            this.tabPage_Update.Controls.Add(this.button_updateListDown);
            this.tabPage_Update.Controls.Add(this.button_updateListUp);
            this.tabPage_Update.Controls.Add(this.button_updateStart);
            this.tabPage_Update.Controls.Add(this.listBox_updateList);
            this.tabPage_Update.Location = new System.Drawing.Point(4, 22);
            this.tabPage_Update.Name = "tabPage_Update";
            this.tabPage_Update.Size = new System.Drawing.Size(594, 267);
            this.tabPage_Update.TabIndex = 3;
            this.tabPage_Update.Text = "Kolejka aktualizacji";
            this.tabPage_Update.UseVisualStyleBackColor = true;
            // 
            // button_updateListDelete
            // 
            this.button_updateListDelete.Location = new System.Drawing.Point(514, 61);
            this.button_updateListDelete.Name = "button_updateListDelete";
            this.button_updateListDelete.Size = new System.Drawing.Size(75, 23);
            this.button_updateListDelete.TabIndex = 5;
            this.button_updateListDelete.Text = "Usuń";
            this.button_updateListDelete.UseVisualStyleBackColor = true;
            this.button_updateListDelete.Click += new System.EventHandler(this.button_updateListDelete_Click);
            // 
            // button_updateListDown
            // 
            this.button_updateListDown.Location = new System.Drawing.Point(514, 32);
            this.button_updateListDown.Name = "button_updateListDown";
            this.button_updateListDown.Size = new System.Drawing.Size(75, 23);
            this.button_updateListDown.TabIndex = 4;
            this.button_updateListDown.Text = "W dół";
            this.button_updateListDown.UseVisualStyleBackColor = true;
            this.button_updateListDown.Click += new System.EventHandler(this.button_updateListDown_Click);
            // 
            // button_updateListUp
            // 
            this.button_updateListUp.Location = new System.Drawing.Point(514, 3);
            this.button_updateListUp.Name = "button_updateListUp";
            this.button_updateListUp.Size = new System.Drawing.Size(75, 23);
            this.button_updateListUp.TabIndex = 3;
            this.button_updateListUp.Text = "W górę";
            this.button_updateListUp.UseVisualStyleBackColor = true;
            this.button_updateListUp.Click += new System.EventHandler(this.button_updateListUp_Click);
            // 
            // button_updateStart
            // 
            this.button_updateStart.Enabled = false;
            this.button_updateStart.Location = new System.Drawing.Point(514, 239);
            this.button_updateStart.Name = "button_updateStart";
            this.button_updateStart.Size = new System.Drawing.Size(75, 23);
            this.button_updateStart.TabIndex = 2;
            this.button_updateStart.Text = "Aktualizuj";
            this.button_updateStart.UseVisualStyleBackColor = true;
            this.button_updateStart.Click += new System.EventHandler(this.button_updateStart_Click);
            // 
            // listBox_updateList
            // 
            this.listBox_updateList.Dock = System.Windows.Forms.DockStyle.Left;
            this.listBox_updateList.FormattingEnabled = true;
            this.listBox_updateList.Location = new System.Drawing.Point(0, 0);
            this.listBox_updateList.Name = "listBox_updateList";
            this.listBox_updateList.Size = new System.Drawing.Size(505, 264);
            this.listBox_updateList.TabIndex = 0;
            // 
            // tabPage_mainFirmware
            // 
            this.tabPage_mainFirmware.Controls.Add(this.checkedListBox_firmwareAvailable);
            this.tabPage_mainFirmware.Location = new System.Drawing.Point(4, 22);
            this.tabPage_mainFirmware.Name = "tabPage_mainFirmware";
            this.tabPage_mainFirmware.Size = new System.Drawing.Size(594, 267);
            this.tabPage_mainFirmware.TabIndex = 2;
            this.tabPage_mainFirmware.Text = "Oprogramowanie";
            this.tabPage_mainFirmware.UseVisualStyleBackColor = true;
            // 
            // checkedListBox_firmwareAvailable
            // 
            this.checkedListBox_firmwareAvailable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedListBox_firmwareAvailable.FormattingEnabled = true;
            this.checkedListBox_firmwareAvailable.Location = new System.Drawing.Point(0, 0);
            this.checkedListBox_firmwareAvailable.Name = "checkedListBox_firmwareAvailable";
            this.checkedListBox_firmwareAvailable.Size = new System.Drawing.Size(594, 259);
            this.checkedListBox_firmwareAvailable.TabIndex = 5;
            // 
            // splitContainer_konsola
            // 
            this.splitContainer_konsola.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer_konsola.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer_konsola.IsSplitterFixed = true;
            this.splitContainer_konsola.Location = new System.Drawing.Point(0, 0);
            this.splitContainer_konsola.Name = "splitContainer_konsola";
            // 
            // splitContainer_konsola.Panel1
            // 
            this.splitContainer_konsola.Panel1.Controls.Add(this.richTextBox_console);
            // 
            // splitContainer_konsola.Panel2
            // 
            this.splitContainer_konsola.Panel2.Controls.Add(this.checkBox_showDebugs);
            this.splitContainer_konsola.Panel2.Controls.Add(this.button_saveLog);
            this.splitContainer_konsola.Panel2.Controls.Add(this.btn_copy);
            this.splitContainer_konsola.Panel2.Controls.Add(this.button_cleanConsole);
            this.splitContainer_konsola.Size = new System.Drawing.Size(908, 231);
            this.splitContainer_konsola.SplitterDistance = 748;
            this.splitContainer_konsola.TabIndex = 2;
            // 
            // richTextBox_console
            // 
            this.richTextBox_console.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox_console.Font = new System.Drawing.Font("Lucida Console", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox_console.Location = new System.Drawing.Point(0, 0);
            this.richTextBox_console.Name = "richTextBox_console";
            this.richTextBox_console.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.richTextBox_console.Size = new System.Drawing.Size(748, 231);
            this.richTextBox_console.TabIndex = 1;
            this.richTextBox_console.Text = "";
            this.richTextBox_console.WordWrap = false;
            // 
            // checkBox_showDebugs
            // 
            this.checkBox_showDebugs.AutoSize = true;
            this.checkBox_showDebugs.Location = new System.Drawing.Point(3, 90);
            this.checkBox_showDebugs.Name = "checkBox_showDebugs";
            this.checkBox_showDebugs.Size = new System.Drawing.Size(147, 17);
            this.checkBox_showDebugs.TabIndex = 4;
            this.checkBox_showDebugs.Text = "Komunikaty szczegółowe";
            this.checkBox_showDebugs.UseVisualStyleBackColor = true;
            this.checkBox_showDebugs.CheckedChanged += new System.EventHandler(this.checkBox_showDebugs_CheckedChanged);
            // 
            // button_saveLog
            // 
            this.button_saveLog.Location = new System.Drawing.Point(3, 61);
            this.button_saveLog.Name = "button_saveLog";
            this.button_saveLog.Size = new System.Drawing.Size(151, 23);
            this.button_saveLog.TabIndex = 2;
            this.button_saveLog.Text = "Zapisz do pliku";
            this.button_saveLog.UseVisualStyleBackColor = true;
            this.button_saveLog.Click += new System.EventHandler(this.button_saveLog_Click);
            // 
            // btn_copy
            // 
            this.btn_copy.Location = new System.Drawing.Point(3, 32);
            this.btn_copy.Name = "btn_copy";
            this.btn_copy.Size = new System.Drawing.Size(151, 23);
            this.btn_copy.TabIndex = 1;
            this.btn_copy.Text = "Kopiuj";
            this.btn_copy.UseVisualStyleBackColor = true;
            this.btn_copy.Click += new System.EventHandler(this.btn_copy_Click);
            // 
            // button_cleanConsole
            // 
            this.button_cleanConsole.Location = new System.Drawing.Point(3, 3);
            this.button_cleanConsole.Name = "button_cleanConsole";
            this.button_cleanConsole.Size = new System.Drawing.Size(151, 23);
            this.button_cleanConsole.TabIndex = 0;
            this.button_cleanConsole.Text = "Wyczyść";
            this.button_cleanConsole.UseVisualStyleBackColor = true;
            this.button_cleanConsole.Click += new System.EventHandler(this.button_cleanConsole_Click);
            // 
            // totalContainer
            // 
            // 
            // totalContainer.BottomToolStripPanel
            // 
            this.totalContainer.BottomToolStripPanel.Controls.Add(this.status_statusStrip);
            // 
            // totalContainer.ContentPanel
            // 
            this.totalContainer.ContentPanel.Controls.Add(this.mainContainer);
            this.totalContainer.ContentPanel.Size = new System.Drawing.Size(908, 528);
            this.totalContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.totalContainer.Location = new System.Drawing.Point(0, 0);
            this.totalContainer.Name = "totalContainer";
            this.totalContainer.Size = new System.Drawing.Size(908, 574);
            this.totalContainer.TabIndex = 4;
            this.totalContainer.Text = "toolStripContainer1";
            // 
            // totalContainer.TopToolStripPanel
            // 
            this.totalContainer.TopToolStripPanel.Controls.Add(this.menuStrip1);
            // 
            // status_statusStrip
            // 
            this.status_statusStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.status_statusStrip.Location = new System.Drawing.Point(0, 0);
            this.status_statusStrip.Name = "status_statusStrip";
            this.status_statusStrip.Size = new System.Drawing.Size(908, 22);
            this.status_statusStrip.TabIndex = 0;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.plikToolStripMenuItem,
            this.pomocToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(908, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // plikToolStripMenuItem
            // 
            this.plikToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zakończToolStripMenuItem});
            this.plikToolStripMenuItem.Name = "plikToolStripMenuItem";
            this.plikToolStripMenuItem.Size = new System.Drawing.Size(34, 20);
            this.plikToolStripMenuItem.Text = "Plik";
            // 
            // zakończToolStripMenuItem
            // 
            this.zakończToolStripMenuItem.Name = "zakończToolStripMenuItem";
            this.zakończToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.zakończToolStripMenuItem.Text = "Zakończ";
            this.zakończToolStripMenuItem.Click += new System.EventHandler(this.zakończToolStripMenuItem_Click);
            // 
            // pomocToolStripMenuItem
            // 
            this.pomocToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pomocProgramuToolStripMenuItem,
            this.oProgramieToolStripMenuItem});
            this.pomocToolStripMenuItem.Name = "pomocToolStripMenuItem";
            this.pomocToolStripMenuItem.Size = new System.Drawing.Size(50, 20);
            this.pomocToolStripMenuItem.Text = "Pomoc";
            // 
            // pomocProgramuToolStripMenuItem
            // 
            this.pomocProgramuToolStripMenuItem.Name = "pomocProgramuToolStripMenuItem";
            this.pomocProgramuToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.pomocProgramuToolStripMenuItem.Text = "Pomoc programu";
            this.pomocProgramuToolStripMenuItem.Click += new System.EventHandler(this.pomocProgramuToolStripMenuItem_Click);
            // 
            // oProgramieToolStripMenuItem
            // 
            this.oProgramieToolStripMenuItem.Name = "oProgramieToolStripMenuItem";
            this.oProgramieToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.oProgramieToolStripMenuItem.Text = "O programie";
            this.oProgramieToolStripMenuItem.Click += new System.EventHandler(this.oProgramieToolStripMenuItem_Click);
            // 
            // saveFileDialog_logs
            // 
            this.saveFileDialog_logs.DefaultExt = "\"rtf\"";
            this.saveFileDialog_logs.Filter = "Text sformatowany (RTF)|*.rtf|Wszystkie pliki (*.*)|*.*";
            this.saveFileDialog_logs.Title = "Zapisz plik logów";
            // 
            // saveFileDialog_settings
            // 
            this.saveFileDialog_settings.DefaultExt = "\"bin\"";
            this.saveFileDialog_settings.Filter = "Ustawienia|*.bin|Wszystkie pliki (*.*)|*.*";
            this.saveFileDialog_settings.Title = "Zapisz plik z ustawieniami";
            // 
            // openFileDialog_settings
            // 
            this.openFileDialog_settings.DefaultExt = "\"bin\"";
            this.openFileDialog_settings.Filter = "Ustawienia|*.bin|Wszystkie pliki (*.*)|*.*";
            this.openFileDialog_settings.Title = "Otwórz plik z ustawieniami";
            // 
            // Form_main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(908, 574);
            this.Controls.Add(this.totalContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form_main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Dallenia - RalraLor";
            this.Shown += new System.EventHandler(this.Form_main_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form_main_FormClosed);
            this.mainContainer.Panel1.ResumeLayout(false);
            this.mainContainer.Panel2.ResumeLayout(false);
            this.mainContainer.ResumeLayout(false);
            this.topContainer.Panel1.ResumeLayout(false);
            this.topContainer.Panel1.PerformLayout();
            this.topContainer.Panel2.ResumeLayout(false);
            this.topContainer.ResumeLayout(false);
            this.tabControl_main.ResumeLayout(false);
            this.tabPage_mainConnection.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox_connectionSettings.ResumeLayout(false);
            this.tabControl_ConnectionSettings.ResumeLayout(false);
            this.tabPage_ConnectionSettingsCOM.ResumeLayout(false);
            this.tabPage_ConnectionSettingsCOM.PerformLayout();
            this.tabPage_ConnectionSettingsGPRS.ResumeLayout(false);
            this.tabPage_ConnectionSettingsGPRS.PerformLayout();
            this.tabPage_mainSystem.ResumeLayout(false);
            this.groupBox_device.ResumeLayout(false);
            this.tabControl_device.ResumeLayout(false);
            this.tabPage_deviceFirmware.ResumeLayout(false);
            this.tabPage_deviceFirmware.PerformLayout();
            this.tabPage_deviceSettings.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pamiec_dataGridView)).EndInit();
            this.tabPage_Update.ResumeLayout(false);
            this.tabPage_mainFirmware.ResumeLayout(false);
            this.splitContainer_konsola.Panel1.ResumeLayout(false);
            this.splitContainer_konsola.Panel2.ResumeLayout(false);
            this.splitContainer_konsola.Panel2.PerformLayout();
            this.splitContainer_konsola.ResumeLayout(false);
            this.totalContainer.BottomToolStripPanel.ResumeLayout(false);
            this.totalContainer.BottomToolStripPanel.PerformLayout();
            this.totalContainer.ContentPanel.ResumeLayout(false);
            this.totalContainer.TopToolStripPanel.ResumeLayout(false);
            this.totalContainer.TopToolStripPanel.PerformLayout();
            this.totalContainer.ResumeLayout(false);
            this.totalContainer.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl_main;
        private System.Windows.Forms.TabPage tabPage_mainConnection;
        private System.Windows.Forms.TabPage tabPage_mainSystem;
        private System.Windows.Forms.TabPage tabPage_mainFirmware;
        private System.Windows.Forms.GroupBox groupBox_device;
        private System.Windows.Forms.Label label_deviceID;
        private System.Windows.Forms.TextBox textBox_deviceID;
        private System.Windows.Forms.Label label_deviceType;
        private System.Windows.Forms.TextBox textBox_deviceType;
        private System.Windows.Forms.TabControl tabControl_device;
        private System.Windows.Forms.TabPage tabPage_deviceFirmware;
        private System.Windows.Forms.TextBox textBox_deviceVersion;
        private System.Windows.Forms.Label label_deviceVersion;
        private System.Windows.Forms.TabPage tabPage_deviceSettings;
        private System.Windows.Forms.TabPage tabPage_Update;
        private System.Windows.Forms.ListBox listBox_updateList;
        private System.Windows.Forms.Button button_updateStart;
        /// <summary>
        /// The combo is hidden. The connection settings tab control drives it, and the combo's item
        /// order must match the tab order.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_connectionType;
        private System.Windows.Forms.GroupBox groupBox_connectionSettings;
        private System.Windows.Forms.Button button_connectionConnect;
        private System.Windows.Forms.CheckedListBox checkedListBox_firmwareAvailable;
        /// <summary>
        /// The tree shows the discovered devices. Its right-click menu is rebuilt on every
        /// selection.
        /// </summary>
        private RalraLor.NXTree drzewko;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_deviceTreeSelect;
        private System.Windows.Forms.Label label_ConnectionPortCOMName;
        private System.Windows.Forms.TabControl tabControl_ConnectionSettings;
        private System.Windows.Forms.TabPage tabPage_ConnectionSettingsCOM;
        private System.Windows.Forms.TabPage tabPage_ConnectionSettingsGPRS;
        private System.Windows.Forms.Label label_ConnectionPortGPRS_Port;
        private System.Windows.Forms.Label label_ConnectionPortGPRS_IP;
        private System.Windows.Forms.TextBox textBox_connectionPortGPRS_Port;
        /// <summary>
        /// The box is disabled, so the IP normally comes only from the address lookup in Init.
        /// </summary>
        private System.Windows.Forms.TextBox textBox_connectionPortGPRS_IP;
        private System.Windows.Forms.TabPage tabPage_ConnectionSettingsDummy;
        /// <summary>
        /// This is a drop-down list, so only names from SerialPort.GetPortNames can be chosen. The
        /// list is refreshed every second while the port is closed.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_ConnectionPortCOMName;
        private System.Windows.Forms.SplitContainer mainContainer;
        private System.Windows.Forms.SplitContainer topContainer;
        private System.Windows.Forms.ToolStripContainer totalContainer;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem plikToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zakończToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pomocToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem oProgramieToolStripMenuItem;
        private System.Windows.Forms.StatusStrip status_statusStrip;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ComboBox comboBox_memoryViewerType;
        /// <summary>
        /// The grid has an address column followed by four byte columns. CellEndEdit computes
        /// offsets from this layout.
        /// </summary>
        private System.Windows.Forms.DataGridView pamiec_dataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_0;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column_3;
        private System.Windows.Forms.TextBox textBox_memoryViewerLength;
        private System.Windows.Forms.TextBox textBox_memoryViewerAddress;
        private System.Windows.Forms.Button button_memoryViewerLoad;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox_memoryViewerViewType;
        private System.Windows.Forms.Button button_memoryViewerSend;
        private System.Windows.Forms.SplitContainer splitContainer_konsola;
        private System.Windows.Forms.Button button_cleanConsole;
        private System.Windows.Forms.Button btn_copy;
        private System.Windows.Forms.Button button_systemStructure;
        private System.Windows.Forms.ToolStripMenuItem pomocProgramuToolStripMenuItem;
        private System.Windows.Forms.RichTextBox richTextBox_gprsDescription;
        /// <summary>
        /// Console.Out is redirected into this box, so every Console write during the session
        /// appears here.
        /// </summary>
        private System.Windows.Forms.RichTextBox richTextBox_console;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button_saveLog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog_logs;
        /// <summary>
        /// The chosen file name is read again when the settings read completes, so the dialog must
        /// not be reused before then.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog_settings;
        private System.Windows.Forms.Button button_updateListDelete;
        private System.Windows.Forms.Button button_updateListDown;
        private System.Windows.Forms.Button button_updateListUp;
        private System.Windows.Forms.CheckBox checkBox_showDebugs;
        /// <summary>
        /// The chosen file name is read again in the write-complete log message.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openFileDialog_settings;
    }
}
