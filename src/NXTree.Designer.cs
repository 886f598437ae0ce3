namespace RalraLor
{
    partial class NXTree
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.main_split = new System.Windows.Forms.SplitContainer();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabs_tree = new System.Windows.Forms.TabPage();
            this.split_tree = new System.Windows.Forms.SplitContainer();
            this.tree = new System.Windows.Forms.TreeView();
            this.tabs_sub_tree = new System.Windows.Forms.TabPage();
            this.split_sub_tree = new System.Windows.Forms.SplitContainer();
            this.sub_tree = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lDevicesNumber = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.main_split.Panel1.SuspendLayout();
            this.main_split.Panel2.SuspendLayout();
            this.main_split.SuspendLayout();
            this.tabs.SuspendLayout();
            this.tabs_tree.SuspendLayout();
            this.split_tree.Panel1.SuspendLayout();
            this.split_tree.SuspendLayout();
            this.tabs_sub_tree.SuspendLayout();
            this.split_sub_tree.Panel1.SuspendLayout();
            this.split_sub_tree.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // main_split
            // 
            this.main_split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.main_split.IsSplitterFixed = true;
            this.main_split.Location = new System.Drawing.Point(0, 0);
            this.main_split.Name = "main_split";
            this.main_split.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.main_split.Panel1.Controls.Add(this.tabs);
            this.main_split.Panel2.Controls.Add(this.panel1);
            this.main_split.Panel2MinSize = 20;
            this.main_split.Size = new System.Drawing.Size(310, 413);
            this.main_split.SplitterDistance = 389;
            this.main_split.SplitterWidth = 1;
            this.main_split.TabIndex = 0;
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabs_tree);
            this.tabs.Controls.Add(this.tabs_sub_tree);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Location = new System.Drawing.Point(0, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(310, 389);
            this.tabs.TabIndex = 0;
            // 
            // tabs_tree
            // 
            this.tabs_tree.Controls.Add(this.split_tree);
            this.tabs_tree.Location = new System.Drawing.Point(4, 22);
            this.tabs_tree.Name = "tabs_tree";
            this.tabs_tree.Padding = new System.Windows.Forms.Padding(3);
            this.tabs_tree.Size = new System.Drawing.Size(302, 363);
            this.tabs_tree.TabIndex = 0;
            this.tabs_tree.Text = "Nieposortowane";
            this.tabs_tree.UseVisualStyleBackColor = true;
            // 
            // split_tree
            // 
            this.split_tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.split_tree.IsSplitterFixed = true;
            this.split_tree.Location = new System.Drawing.Point(3, 3);
            this.split_tree.Name = "split_tree";
            this.split_tree.Panel1.Controls.Add(this.tree);
            this.split_tree.Panel2MinSize = 0;
            this.split_tree.Size = new System.Drawing.Size(296, 357);
            this.split_tree.SplitterDistance = 292;
            this.split_tree.SplitterWidth = 1;
            this.split_tree.TabIndex = 0;
            // 
            // tree
            // 
            this.tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tree.Location = new System.Drawing.Point(0, 0);
            this.tree.Name = "tree";
            this.tree.Size = new System.Drawing.Size(292, 357);
            this.tree.TabIndex = 0;
            this.tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tree_AfterSelect);
            this.tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tree_MouseDown);
            this.tree.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tree_BeforeCheck);
            // 
            // tabs_sub_tree
            // 
            this.tabs_sub_tree.Controls.Add(this.split_sub_tree);
            this.tabs_sub_tree.Location = new System.Drawing.Point(4, 22);
            this.tabs_sub_tree.Name = "tabs_sub_tree";
            this.tabs_sub_tree.Padding = new System.Windows.Forms.Padding(3);
            this.tabs_sub_tree.Size = new System.Drawing.Size(302, 363);
            this.tabs_sub_tree.TabIndex = 1;
            this.tabs_sub_tree.Text = "Posortowane";
            this.tabs_sub_tree.UseVisualStyleBackColor = true;
            // 
            // split_sub_tree
            // 
            this.split_sub_tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.split_sub_tree.IsSplitterFixed = true;
            this.split_sub_tree.Location = new System.Drawing.Point(3, 3);
            this.split_sub_tree.Name = "split_sub_tree";
            this.split_sub_tree.Panel1.Controls.Add(this.sub_tree);
            this.split_sub_tree.Panel2MinSize = 0;
            this.split_sub_tree.Size = new System.Drawing.Size(296, 357);
            this.split_sub_tree.SplitterDistance = 292;
            this.split_sub_tree.SplitterWidth = 1;
            this.split_sub_tree.TabIndex = 0;
            // 
            // sub_tree
            // 
            this.sub_tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sub_tree.Location = new System.Drawing.Point(0, 0);
            this.sub_tree.Name = "sub_tree";
            this.sub_tree.Size = new System.Drawing.Size(292, 357);
            this.sub_tree.TabIndex = 0;
            this.sub_tree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.sub_tree_AfterSelect);
            this.sub_tree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sub_tree_MouseDown);
            this.sub_tree.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.sub_tree_BeforeCheck);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.lDevicesNumber);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(310, 23);
            this.panel1.TabIndex = 0;
            // 
            // lDevicesNumber
            // 
            this.lDevicesNumber.AutoSize = true;
            this.lDevicesNumber.Location = new System.Drawing.Point(286, 3);
            this.lDevicesNumber.Name = "lDevicesNumber";
            this.lDevicesNumber.Size = new System.Drawing.Size(13, 13);
            this.lDevicesNumber.TabIndex = 1;
            this.lDevicesNumber.Text = "0";
            this.lDevicesNumber.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(191, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Ilość urządzeń:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Struktura systemu";
            // 
            // NXTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.main_split);
            this.Name = "NXTree";
            this.Size = new System.Drawing.Size(310, 413);
            this.main_split.Panel1.ResumeLayout(false);
            this.main_split.Panel2.ResumeLayout(false);
            this.main_split.ResumeLayout(false);
            this.tabs.ResumeLayout(false);
            this.tabs_tree.ResumeLayout(false);
            this.split_tree.Panel1.ResumeLayout(false);
            this.split_tree.ResumeLayout(false);
            this.tabs_sub_tree.ResumeLayout(false);
            this.split_sub_tree.Panel1.ResumeLayout(false);
            this.split_sub_tree.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer main_split;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage tabs_tree;
        private System.Windows.Forms.TabPage tabs_sub_tree;
        private System.Windows.Forms.SplitContainer split_tree;
        private System.Windows.Forms.TreeView tree;
        private System.Windows.Forms.SplitContainer split_sub_tree;
        private System.Windows.Forms.TreeView sub_tree;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lDevicesNumber;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}
