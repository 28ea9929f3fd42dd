/*
 * Runs the first wizard step, where the user picks a delivery folder among the subfolders of
 * Constants.RootPath. The list is rebuilt every time the drop-down opens. On next-step,
 * Engine.SetRotmapp either accepts the name, after which the detailed-log checkbox is stored and
 * NastaSteg advances, or rejects it, in which case Engine.ErrorMessage is shown. Load hides the
 * home and Excel buttons, since this step has nothing to restart.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Soldatec.Windows.Applications.Kontrollramverk {

    /// <summary>
    /// Formulär som representerar <b>Välj leveransmapp</b>
    /// </summary>
    public class StegStart : StegKontrollMall {

        private System.ComponentModel.IContainer components = null;
        private Label lblLeverans;
        private ComboBox cbxLeveransmapp;
        private CheckBox cBx_AllaTester;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public StegStart() {
            InitializeComponent();
        }
        /// <summary>
        /// Kontrollerar och registrerar den valda leveransmappen och går vidare till nästa steg
        /// via <code>NastaSteg</code>
        /// </summary>
        /// <param name="sender">Den objektinstans som anropat denna metod</param>
        /// <param name="e">Den med metoden sändande objektinstansens repektive egenskaper</param>
        protected override void btnNextStep_Click(object sender, System.EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            try {
                // The box uses DropDownList style, so Text is the selected item; choosing the
                // blank first entry or nothing at all triggers this message.
                if (cbxLeveransmapp.Text.Trim().Length == 0) {
                    MessageBox.Show("Du måste välja en leveransmapp!");
                } else {
                    // The log choice is recorded only after the folder is accepted.
                    if (Engine.SetRotmapp(cbxLeveransmapp.Text)) {
                        Engine.DetaljeradLoggVald = this.cBx_AllaTester.Checked;
                        NastaSteg();
                    } else {
                        GuiHelper.ShowStop(Engine.ErrorMessage, "Kan inte fortsätta");
                    }
                }
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Listar innehållet i kombinationsrutan med leveransmapparna
        /// </summary>
        void LoadLeveransmappar() {
            // The selection is saved before Clear, which resets it. It is restored only if the
            // same name is still listed; otherwise the box is left with no selection.
            object valdMapp = cbxLeveransmapp.SelectedItem;
            cbxLeveransmapp.Items.Clear();
            cbxLeveransmapp.Items.Add("");

            foreach (var dir in Directory.GetDirectories(Constants.RootPath)) {
                // For "C:\root\Lev1" the last separator is found and +1 skips it, giving "Lev1".
                // With no separator, -1+1 is 0 and the whole string is kept. SetRotmapp therefore
                // receives a folder name, not a full path.
                string dirShort = dir.Substring(dir.LastIndexOfAny(new[] { '\\', '/' }) + 1);
                cbxLeveransmapp.Items.Add(dirShort);
            }

            if (valdMapp != null && cbxLeveransmapp.Items.Contains(valdMapp))
                cbxLeveransmapp.SelectedItem = valdMapp;
        }

        private void StegStart_Load(object sender, EventArgs e) {
            this.HomeButtonVisible = false;
            this.ExcelButtonVisible = false;
            // The base description box is 265 pixels and this step does not resize it, so it ends
            // at 205.
            MinskaBeskrivningshojd(60);
        }

        internal void OppnaDropdown() {
            cbxLeveransmapp.DroppedDown = true;
            Cursor.Current = Cursors.Default;
        }

        private void cbxLeveransmapp_DropDown(object sender, EventArgs e) {
            LoadLeveransmappar();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.lblLeverans = new Label();
            this.cbxLeveransmapp = new ComboBox();
            this.cBx_AllaTester = new CheckBox();
            this.SuspendLayout();
            // 
            // lblLeverans
            // 
            this.lblLeverans.AutoSize = true;
            this.lblLeverans.Location = new System.Drawing.Point(157, 241);
            this.lblLeverans.Name = "lblLeverans";
            this.lblLeverans.Size = new System.Drawing.Size(67, 16);
            this.lblLeverans.TabIndex = 2;
            this.lblLeverans.Text = "Leverans:";
            // 
            // cbxLeveransmapp
            // 
            this.cbxLeveransmapp.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxLeveransmapp.FormattingEnabled = true;
            this.cbxLeveransmapp.Location = new System.Drawing.Point(228, 237);
            this.cbxLeveransmapp.MaxDropDownItems = 20;
            this.cbxLeveransmapp.Name = "cbxLeveransmapp";
            this.cbxLeveransmapp.Size = new System.Drawing.Size(332, 24);
            this.cbxLeveransmapp.TabIndex = 3;
            this.cbxLeveransmapp.DropDown += new System.EventHandler(this.cbxLeveransmapp_DropDown);
            // 
            // cBx_AllaTester
            // 
            this.cBx_AllaTester.AutoSize = true;
            this.cBx_AllaTester.Location = new System.Drawing.Point(158, 211);
            this.cBx_AllaTester.Name = "cBx_AllaTester";
            this.cBx_AllaTester.Size = new System.Drawing.Size(186, 20);
            this.cBx_AllaTester.TabIndex = 4;
            this.cBx_AllaTester.Text = "Visa detaljerad arbetslogg";
            this.cBx_AllaTester.UseVisualStyleBackColor = true;
            // 
            // StegStart
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.cBx_AllaTester);
            this.Controls.Add(this.lblLeverans);
            this.Controls.Add(this.cbxLeveransmapp);
            this.Name = "StegStart";
            this.Load += new System.EventHandler(this.StegStart_Load);
            this.Controls.SetChildIndex(this.richStegbeskrivning, 0);
            this.Controls.SetChildIndex(this.cbxLeveransmapp, 0);
            this.Controls.SetChildIndex(this.lblLeverans, 0);
            this.Controls.SetChildIndex(this.cBx_AllaTester, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
