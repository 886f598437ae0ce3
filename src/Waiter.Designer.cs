namespace RalraLor
{
    partial class Waiter
    {
        /// <summary>
        /// Wymagana zmienna projektanta.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Wyczyść wszystkie używane zasoby.
        /// </summary>
        /// <param name="disposing">prawda, jeżeli zarządzane zasoby powinny zostać zlikwidowane; Fałsz w przeciwnym wypadku.</param>
        protected override void Dispose(bool disposing)
        {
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
            this.progressBarLow = new System.Windows.Forms.ProgressBar();
            this.textLow = new System.Windows.Forms.Label();
            this.timeRefresher = new System.Windows.Forms.Timer(this.components);
            this.progressBarMiddle = new System.Windows.Forms.ProgressBar();
            this.textMiddle = new System.Windows.Forms.Label();
            this.progressBarHigh = new System.Windows.Forms.ProgressBar();
            this.textHigh = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBarLow
            // 
            this.progressBarLow.Location = new System.Drawing.Point(12, 10);
            this.progressBarLow.Name = "progressBarLow";
            this.progressBarLow.Size = new System.Drawing.Size(400, 20);
            this.progressBarLow.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBarLow.TabIndex = 0;
            // 
            // textLow
            // 
            this.textLow.AutoSize = true;
            this.textLow.Location = new System.Drawing.Point(12, 35);
            this.textLow.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.textLow.Name = "textLow";
            this.textLow.Size = new System.Drawing.Size(37, 13);
            this.textLow.TabIndex = 2;
            this.textLow.Text = "Text 1";
            this.textLow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timeRefresher
            // 
            this.timeRefresher.Tick += new System.EventHandler(this.timeRefresher_Tick);
            // 
            // progressBarMiddle
            // 
            this.progressBarMiddle.Location = new System.Drawing.Point(12, 60);
            this.progressBarMiddle.Name = "progressBarMiddle";
            this.progressBarMiddle.Size = new System.Drawing.Size(400, 20);
            this.progressBarMiddle.TabIndex = 3;
            // 
            // textMiddle
            // 
            this.textMiddle.AutoSize = true;
            this.textMiddle.Location = new System.Drawing.Point(12, 85);
            this.textMiddle.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.textMiddle.Name = "textMiddle";
            this.textMiddle.Size = new System.Drawing.Size(37, 13);
            this.textMiddle.TabIndex = 4;
            this.textMiddle.Text = "Text 2";
            this.textMiddle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBarHigh
            // 
            this.progressBarHigh.Location = new System.Drawing.Point(12, 110);
            this.progressBarHigh.Name = "progressBarHigh";
            this.progressBarHigh.Size = new System.Drawing.Size(400, 20);
            this.progressBarHigh.TabIndex = 5;
            // 
            // textHigh
            // 
            this.textHigh.AutoSize = true;
            this.textHigh.Location = new System.Drawing.Point(12, 135);
            this.textHigh.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.textHigh.Name = "textHigh";
            this.textHigh.Size = new System.Drawing.Size(37, 13);
            this.textHigh.TabIndex = 6;
            this.textHigh.Text = "Text 3";
            this.textHigh.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Waiter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 162);
            this.Controls.Add(this.textHigh);
            this.Controls.Add(this.progressBarHigh);
            this.Controls.Add(this.textMiddle);
            this.Controls.Add(this.progressBarMiddle);
            this.Controls.Add(this.textLow);
            this.Controls.Add(this.progressBarLow);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Waiter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Proszę czekać...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Waiter_FormClosing);
            this.Shown += new System.EventHandler(this.Waiter_Shown);
            this.Click += new System.EventHandler(this.Waiter_Click);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBarLow;
        private System.Windows.Forms.Label textLow;
        private System.Windows.Forms.Timer timeRefresher;
        private System.Windows.Forms.ProgressBar progressBarMiddle;
        private System.Windows.Forms.Label textMiddle;
        private System.Windows.Forms.ProgressBar progressBarHigh;
        private System.Windows.Forms.Label textHigh;
    }
}
