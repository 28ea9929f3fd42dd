/*
 * Runs the wizard step where the user fills in four metadata values: two registration numbers, a
 * project code and a batch ID. Three boxes are prefilled from Engine.Originalpaket whenever the
 * project-code box changes visibility; debug builds instead get fixed sample values in empty
 * boxes. The next-step handler checks all four boxes, shows one combined stop message for the
 * empty ones, and advances through the inherited NastaSteg delegate only when none is empty. The
 * read-only properties then hand the typed text to whatever drives the steps.
 */
using System.Windows.Forms;
namespace Soldatec.Windows.Applications.Kontrollramverk {
    /// <summary>
    /// Steg med komplettering av ändrade metadata (diarienummer leveransöverenskommelse respektive 
    /// leverans, projektkod samt batch-ID) i de gallrade paketen i samma leverans
    /// </summary>
    public class StegKompletteraMetadata : StegKontrollMall {
        private System.ComponentModel.IContainer components = null;
        private Label label2;
        private TextBox txtProjektkod;
        private Label label1;
        private TextBox txtBatchID;
        private Label lblDiarienummer;
        private TextBox txtDiarienummer;
        private Label LabLeveransoverenskommelse;
        private TextBox txtLeveransoverenskommelse;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public StegKompletteraMetadata() {
            InitializeComponent();
        }
        /// <summary>
        /// Diarienummer leveransöverenskommelse i gallrade paketen i samma leverans som originalpaketet
        /// </summary>
        public string Leveransoverenskommelse {
            // Returns the raw box text; the next-step check trims only to test for emptiness, so
            // leading or trailing spaces reach the caller.
            get { return this.txtLeveransoverenskommelse.Text; }
        }
        /// <summary>
        /// Diarienummer leverans i gallrade paketen i samma leverans som originalpaketet
        /// </summary>
        public string Diarienummer {
            get { return this.txtDiarienummer.Text; }
        }
        /// <summary>
        /// Projektkod i gallrade paketen i samma leverans som originalpaketet
        /// </summary>
        public string Projektkod {
            get { return this.txtProjektkod.Text; }
        }
        /// <summary>
        /// Unikt batch-ID i gallrade paketen i samma leverans som originalpaketet
        /// </summary>
        public string BatchID {
            get { return this.txtBatchID.Text; }
        }

        protected override void btnNextStep_Click(object sender, System.EventArgs e) {
            // The finally block restores the default cursor even if validation or NastaSteg
            // throws.
            this.Cursor = Cursors.WaitCursor;
            try {
                // A "\n" is added only when the message already holds text, so there is never a
                // leading blank line; an empty project code and batch ID give exactly two lines.
                string felMeddelande = "";
                if (string.IsNullOrEmpty(txtLeveransoverenskommelse.Text.Trim())) {
                    felMeddelande += "Du måste ange Soldatecs diarienummer leveransöverenskommelse.";
                }
                if (string.IsNullOrEmpty(txtDiarienummer.Text.Trim())) {
                    if (!string.IsNullOrEmpty(felMeddelande)) {
                        felMeddelande += "\n";
                    }
                    felMeddelande += "Du måste ange Soldatecs diarienummer leverans.";
                }
                if (string.IsNullOrEmpty(txtProjektkod.Text.Trim())) {
                    if (!string.IsNullOrEmpty(felMeddelande)) {
                        felMeddelande += "\n";
                    }
                    felMeddelande += "Du måste ange projektkod.";
                }
                if (string.IsNullOrEmpty(txtBatchID.Text.Trim())) {
                    if (!string.IsNullOrEmpty(felMeddelande)) {
                        felMeddelande += "\n";
                    }
                    felMeddelande += "Du måste ange batch-ID.";
                }
                if (!string.IsNullOrEmpty(felMeddelande)) {
                    GuiHelper.ShowStop(felMeddelande, "Kan inte fortsätta");  
                } else {
                    // NastaSteg is not null-checked here, so the owner must assign it before this
                    // button can be clicked.
                    NastaSteg();
                }
            } finally {
                this.Cursor = Cursors.Default;
            }
        }

        private void StegKompletteraMetadata_Load(object sender, System.EventArgs e) {
            // The subclass designer sets the description box to 266 pixels, so after this call it
            // is 86 pixels high, leaving room for the fields below it.
            this.MinskaBeskrivningshojd(180);
        }

        /// <summary>
        /// VisibleChanged fires on both show and hide, so this runs in both cases. Outside debug
        /// builds it overwrites the registration-number and project-code boxes each time,
        /// discarding any edits. The batch ID is never prefilled there.
        /// </summary>
        private void txtProjektkod_VisibleChanged(object sender, System.EventArgs e) {
            if (Engine.IsAssemblyDebugBuild) {
                if (string.IsNullOrEmpty(txtLeveransoverenskommelse.Text)) {
                    txtLeveransoverenskommelse.Text = "RA 2010/12345";
                }
                if (string.IsNullOrEmpty(txtDiarienummer.Text)) {
                    txtDiarienummer.Text = "RA 2012/65432";
                }
                if (string.IsNullOrEmpty(txtBatchID.Text)) {
                    txtBatchID.Text = "Q0000401";
                }
            } else {
                // A source value equal to the literal "inget värde" leaves the box as it is. If
                // Originalpaket is null the comparison is true, and the box is set to null, which
                // empties it.
                if (Engine.Originalpaket?.DiarienummerLeveransöverenskommelse != "inget värde") {
                    txtLeveransoverenskommelse.Text = Engine.Originalpaket?.DiarienummerLeveransöverenskommelse;
                }
                txtDiarienummer.Text = Engine.Originalpaket?.DiarienummerLeverans;
                txtProjektkod.Text = Engine.Originalpaket?.Projektkod;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The base constructor has already built the inherited controls, so this resizes the
        /// inherited description box and adds the four label and box pairs. Each SetChildIndex call
        /// moves a control to the front, so the last one called ends at index 0.
        /// </summary>
        private void InitializeComponent() {
            this.label2 = new Label();
            this.txtProjektkod = new TextBox();
            this.label1 = new Label();
            this.txtBatchID = new TextBox();
            this.lblDiarienummer = new Label();
            this.txtDiarienummer = new TextBox();
            this.LabLeveransoverenskommelse = new Label();
            this.txtLeveransoverenskommelse = new TextBox();
            this.SuspendLayout();
            // 
            // richStegbeskrivning
            // 
            this.richStegbeskrivning.Size = new System.Drawing.Size(704, 266);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(155, 186);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(76, 16);
            this.label2.TabIndex = 4;
            this.label2.Text = "Projektkod:";
            // 
            // txtProjektkod
            // 
            this.txtProjektkod.Location = new System.Drawing.Point(158, 202);
            this.txtProjektkod.Name = "txtProjektkod";
            this.txtProjektkod.Size = new System.Drawing.Size(402, 22);
            this.txtProjektkod.TabIndex = 5;
            this.txtProjektkod.Text = "RA_ElArk_Nya_Leveranser";
            this.txtProjektkod.VisibleChanged += new System.EventHandler(this.txtProjektkod_VisibleChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(155, 228);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Batch-ID:";
            // 
            // txtBatchID
            // 
            this.txtBatchID.Location = new System.Drawing.Point(158, 244);
            this.txtBatchID.Name = "txtBatchID";
            this.txtBatchID.Size = new System.Drawing.Size(402, 22);
            this.txtBatchID.TabIndex = 7;
            // 
            // lblDiarienummer
            // 
            this.lblDiarienummer.AutoSize = true;
            this.lblDiarienummer.Location = new System.Drawing.Point(155, 144);
            this.lblDiarienummer.Name = "lblDiarienummer";
            this.lblDiarienummer.Size = new System.Drawing.Size(225, 16);
            this.lblDiarienummer.TabIndex = 2;
            this.lblDiarienummer.Text = "Soldatecs diarienummer leverans:";
            // 
            // txtDiarienummer
            // 
            this.txtDiarienummer.Location = new System.Drawing.Point(158, 161);
            this.txtDiarienummer.Name = "txtDiarienummer";
            this.txtDiarienummer.Size = new System.Drawing.Size(402, 22);
            this.txtDiarienummer.TabIndex = 3;
            // 
            // LabLeveransoverenskommelse
            // 
            this.LabLeveransoverenskommelse.AutoSize = true;
            this.LabLeveransoverenskommelse.Location = new System.Drawing.Point(155, 101);
            this.LabLeveransoverenskommelse.Name = "LabLeveransoverenskommelse";
            this.LabLeveransoverenskommelse.Size = new System.Drawing.Size(337, 16);
            this.LabLeveransoverenskommelse.TabIndex = 0;
            this.LabLeveransoverenskommelse.Text = "Soldatecs diarienummer leveransöverenskommelse:";
            // 
            // txtLeveransoverenskommelse
            // 
            this.txtLeveransoverenskommelse.Location = new System.Drawing.Point(158, 117);
            this.txtLeveransoverenskommelse.Name = "textLeveransoverenskommelse";
            this.txtLeveransoverenskommelse.Size = new System.Drawing.Size(402, 22);
            this.txtLeveransoverenskommelse.TabIndex = 1;
            // 
            // StegKompletteraMetadata
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.LabLeveransoverenskommelse);
            this.Controls.Add(this.txtLeveransoverenskommelse);
            this.Controls.Add(this.lblDiarienummer);
            this.Controls.Add(this.txtDiarienummer);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtBatchID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtProjektkod);
            this.Name = "StegKompletteraMetadata";
            this.Load += new System.EventHandler(this.StegKompletteraMetadata_Load);
            this.Controls.SetChildIndex(this.richStegbeskrivning, 0);
            this.Controls.SetChildIndex(this.txtProjektkod, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.txtBatchID, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.txtDiarienummer, 0);
            this.Controls.SetChildIndex(this.lblDiarienummer, 0);
            this.Controls.SetChildIndex(this.txtLeveransoverenskommelse, 0);
            this.Controls.SetChildIndex(this.LabLeveransoverenskommelse, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
