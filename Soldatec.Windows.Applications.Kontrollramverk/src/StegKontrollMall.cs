/*
 * Provides the base wizard-step control: a read-only description box plus next, home and Excel
 * buttons placed along the bottom. The host advances and restarts the wizard through the NastaSteg
 * and ProcessOmstart delegates. Subclasses override btnNextStep_Click to validate their own fields
 * before calling NastaSteg. Each subclass runs its own InitializeComponent after this
 * constructor's, so it can resize richStegbeskrivning and add fields. The Excel button works
 * through Engine directly, not through the host.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Soldatec.Windows.Applications.Kontrollramverk.Properties;

namespace Soldatec.Windows.Applications.Kontrollramverk {

    /// <summary>
    /// Högnivåklass för formulär som representerar enskilda steg i kontrollramverkets algoritm
    /// </summary>
    public class StegKontrollMall : UserControl {

        /// <summary>
        /// Holds the ToolTip, so disposing this control also disposes the tooltip.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button btnNextStep;
        private Button btnHome;
        private Button btnExcel;
        /// <summary>
        /// Protected so that subclasses can resize the box and reset its height.
        /// </summary>
        protected RichTextBox richStegbeskrivning;
        private ToolTip toolTip;

        /// <summary>
        /// Metod som anropas för att byta steg
        /// </summary>
        public delegate void UppdateraSteg();
        /// <summary>
        /// Anropas när knappen <b>Nästa steg</b> i det aktuella steget klickas på
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UppdateraSteg NastaSteg { get; set; }
        /// <summary>
        /// Anropas när knappen med hem-symbolen i det aktuella steget klickas på, vilket ska åstadkomma 
        /// att algoritmen startas om
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UppdateraSteg ProcessOmstart { get; set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public StegKontrollMall() {
            InitializeComponent();
        }

        /// <summary>
        /// Beskrivning av det aktuella steget
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Stegbeskrivning {
            // Setting plain Text replaces any rich formatting already in the box.
            get { return this.richStegbeskrivning.Text; }
            set { this.richStegbeskrivning.Text = value; }
        }

        /// <summary>
        /// Texten i knappen <b>Nästa steg</b>
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string KnappText {
            get { return btnNextStep.Text; }
            set { btnNextStep.Text = value; }
        }

        /// <summary>
        /// Låser knappen <b>Nästa steg</b>
        /// </summary>
        public void AvaktiveraNastaKnapp() {
            btnNextStep.Enabled = false;
        }

        /// <summary>
        /// Låser upp knappen <b>Nästa steg</b>
        /// </summary>
        public void AktiveraNastaKnapp() {
            btnNextStep.Enabled = true;
        }

        /// <summary>
        /// Låser knappen med Excel-symbolen
        /// </summary>
        public void AvaktiveraExcelKnapp() {
            btnExcel.Enabled = false;
        }

        /// <summary>
        /// Låser upp knappen med Excel-symbolen
        /// </summary>
        public void AktiveraExcelKnapp() {
            btnExcel.Enabled = true;
        }

        /// <summary>
        /// Höjer stegbeskrivningsrutans höjd
        /// </summary>
        /// <param name="varde">Antalet pixlar stegbeskrivningsrutans höjd ska ökas med</param>
        public void OkaBeskrivningshojd(int varde) {
            // Height is changed relative to its current value, so repeated calls accumulate; step
            // classes call these from Load.
            richStegbeskrivning.Height += varde;
        }

        /// <summary>
        /// Minskar stegbeskrivningsrutans höjd
        /// </summary>
        /// <param name="varde">Antalet pixlar stegbeskrivningsrutans höjd ska minskas med</param>
        public void MinskaBeskrivningshojd(int varde) {
            richStegbeskrivning.Height -= varde;
        }

        /// <summary>
        /// Döljer stegbeskrivningstexten
        /// </summary>
        public void DoljBeskrivning() {
            richStegbeskrivning.Visible = false;
        }

        /// <summary>
        /// Visar stegbeskrivningstext om denna dolts
        ///</summary>
        public void VisaBeskrivning() {
            richStegbeskrivning.Visible = true;
        }

        /// <summary>
        /// Ska knappen med hem-symbolen visas?
        /// </summary>
        [DefaultValue(true)]
        public bool HomeButtonVisible {
            get { return btnHome.Visible; }
            set { btnHome.Visible = value; }
        }

        /// <summary>
        /// Ska knappen med Excelsymbolen visas?
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ExcelButtonVisible {
            get { return btnExcel.Visible; }
            set { btnExcel.Visible = value; }
        }

        /// <summary>
        /// Empty in the base class, so a step that does not override it never advances.
        /// </summary>
        protected virtual void btnNextStep_Click(object sender, System.EventArgs e) {
        }

        protected virtual void btnHome_Click(object sender, System.EventArgs e) {
            // Without an assigned ProcessOmstart the home button does nothing; otherwise the wait
            // cursor is shown until the restart returns or throws.
            if (null != ProcessOmstart) {
                this.Cursor = Cursors.WaitCursor;
                try {
                    ProcessOmstart(); 
                } finally {
                    this.Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Covers every direct child except the description box, including fields a subclass added,
        /// not only the three buttons.
        /// </summary>
        public void SetButtonsEnabled(bool value) {
            foreach (Control control in Controls) {
                if (control != richStegbeskrivning) {
                    control.Enabled = value;
                }
            }
        }

        private void btnExcel_Click(object sender, System.EventArgs e) {
            // The warning is shown only when Engine reports that editing is not OK, but the file
            // is opened in both cases once the modal box closes.
            if (!Engine.IsOkToChangeExcelFile) {
                MessageBox.Show("Ändrar du i Excel-arket måste du eventuellt flytta filer tillbaka till 'o'-mappen och börja om från början med Hem-knappen.\nOm du ändrar utan att backa så kommer dina ändringar inte med.", "Varning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Engine.OpenExcelFile();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The container is created first so that the ToolTip registers in it and is disposed along
        /// with it. Tab indexes 100 to 102 place the base buttons after the subclass fields, which
        /// use small indexes. The home button is also taken out of the tab order.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StegKontrollMall));
            this.richStegbeskrivning = new RichTextBox();
            this.btnNextStep = new Button();
            this.btnHome = new Button();
            this.btnExcel = new Button();
            this.toolTip = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // richStegbeskrivning
            // 
            this.richStegbeskrivning.BackColor = System.Drawing.SystemColors.Window;
            this.richStegbeskrivning.DetectUrls = false;
            this.richStegbeskrivning.Dock = DockStyle.Top;
            this.richStegbeskrivning.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richStegbeskrivning.Location = new System.Drawing.Point(0, 0);
            this.richStegbeskrivning.Name = "richStegbeskrivning";
            this.richStegbeskrivning.ReadOnly = true;
            this.richStegbeskrivning.Size = new System.Drawing.Size(704, 265);
            this.richStegbeskrivning.TabIndex = 0;
            this.richStegbeskrivning.Text = "";
            // 
            // btnNextStep
            // 
            this.btnNextStep.Location = new System.Drawing.Point(158, 271);
            this.btnNextStep.Name = "btnNextStep";
            this.btnNextStep.Size = new System.Drawing.Size(402, 26);
            this.btnNextStep.TabIndex = 102;
            this.btnNextStep.Text = "Nästa steg >>";
            this.btnNextStep.UseVisualStyleBackColor = true;
            this.btnNextStep.Click += new System.EventHandler(this.btnNextStep_Click);
            // 
            // btnHome
            // 
            this.btnHome.Image = Resources.hem;
            this.btnHome.Location = new System.Drawing.Point(13, 271);
            this.btnHome.Name = "btnHome";
            this.btnHome.Size = new System.Drawing.Size(75, 26);
            this.btnHome.TabIndex = 100;
            this.btnHome.TabStop = false;
            this.toolTip.SetToolTip(this.btnHome, "Börja om från början");
            this.btnHome.UseVisualStyleBackColor = true;
            this.btnHome.Click += new System.EventHandler(this.btnHome_Click);
            // 
            // btnExcel
            // 
            this.btnExcel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.btnExcel.FlatAppearance.BorderSize = 3;
            this.btnExcel.Image = ((System.Drawing.Image)(resources.GetObject("btnExcel.Image")));
            this.btnExcel.Location = new System.Drawing.Point(94, 271);
            this.btnExcel.Name = "btnExcel";
            this.btnExcel.Size = new System.Drawing.Size(27, 26);
            this.btnExcel.TabIndex = 101;
            this.toolTip.SetToolTip(this.btnExcel, "Öppna Excel-ark");
            this.btnExcel.UseVisualStyleBackColor = true;
            this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
            // 
            // StegKontrollMall
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.btnExcel);
            this.Controls.Add(this.btnHome);
            this.Controls.Add(this.btnNextStep);
            this.Controls.Add(this.richStegbeskrivning);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "StegKontrollMall";
            this.Size = new System.Drawing.Size(704, 300);
            this.ResumeLayout(false);
        }

    }
}
