using System;
using System.Windows.Forms;

namespace Soldatec.Windows.Applications.Kontrollramverk {
    /// <summary>
    /// Formulär som representerar steget <b>Skapa tjänsteanteckning</b> i kontrollramverkets algoritm
    /// </summary>
    public partial class StegTjansteanteckning : StegKontrollMall {
        int standardHeight;
        private System.ComponentModel.IContainer components = null;
        private TextBox txtAnteckningPath;
        private Button btnAnteckningPath;
        /// <summary>
        /// Konstruktor
        /// </summary>
        public StegTjansteanteckning() {
            InitializeComponent();
        }
        /// <summary>
        /// Den sökväg och det filnamn tjänsteanteckningen i TXT-format ska läggas under
        /// </summary>
        public string Tjansteanteckning {
            get { return this.txtAnteckningPath.Text; }
        }
        /// <summary>
        /// Sparar stegbeskrivningsrutans standardhöjd när formuläret laddas
        /// </summary>
        /// <param name="sender">Den objektinstans som anropat denna metod</param>
        /// <param name="e">Den med metoden sändande objektinstansens repektive egenskaper</param>
        private void StegTjansteanteckning_Load(object sender, EventArgs e) {
            // The height at Load minus 70 is stored, so with the base height of 300 this gives
            // 230. The description box is reset to this value each time the step is shown.
            this.standardHeight = this.Height - 70;
        }
        /// <summary>
        /// Med knappen <b>Nästa steg</b> i <i>Skapa tjänsteanteckning</i> aktiveras metoden <code>NastaSteg</code>
        /// </summary>
        /// <param name="sender">Den objektinstans som anropat denna metod</param>
        /// <param name="e">Den med metoden sändande objektinstansens repektive egenskaper</param>
        protected override void btnNextStep_Click(object sender, EventArgs e) {
            this.Cursor = Cursors.WaitCursor;
            try {
                // The path is not checked here. The step always advances.
                NastaSteg();
            } finally {
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Väljer den fil som ska användas som tjänsteanteckningsfil
        /// </summary>
        /// <param name="sender">Den objektinstans som anropat denna metod</param>
        /// <param name="e">Den med metoden sändande objektinstansens repektive egenskaper</param>
        private void btnAnteckningPath_Click(object sender, System.EventArgs e) {
            using (OpenFileDialog openFileDialog = new OpenFileDialog()) {
                // Cancelling the dialog leaves the current path unchanged.
                openFileDialog.InitialDirectory = Engine.CurrentDir;
                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    this.txtAnteckningPath.Text = openFileDialog.FileName;
                }
            }
        }
        /// <summary>
        /// Visar sökvägen till tjänsteanteckningsfilen och återställer stegbeskrivningsrutans höjd
        /// när formuläret blir synligt
        /// </summary>
        /// <param name="sender">Den objektinstans som anropat denna metod</param>
        /// <param name="e">Den med metoden sändande objektinstansens repektive egenskaper</param>
        private void StegTjansteanteckning_VisibleChanged(object sender, EventArgs e) {
            // In the designer, Engine is not read.
            if (this.DesignMode) {
                return;
            }
            if (this.Visible) {
                // The path is reloaded from Engine on every show, so a file picked earlier is
                // replaced.
                this.txtAnteckningPath.Text = Engine.TjansteAnteckningsfilPath;
                // The height is set as an absolute value rather than changed relative to the
                // current one, so showing the step again never shrinks the box further.
                this.richStegbeskrivning.Height = this.standardHeight;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.txtAnteckningPath = new TextBox();
            this.btnAnteckningPath = new Button();
            this.SuspendLayout();
            // 
            // txtAnteckningPath
            // 
            this.txtAnteckningPath.Location = new System.Drawing.Point(158, 243);
            this.txtAnteckningPath.Name = "txtAnteckningPath";
            this.txtAnteckningPath.Size = new System.Drawing.Size(365, 22);
            this.txtAnteckningPath.TabIndex = 2;
            // 
            // btnAnteckningPath
            // 
            this.btnAnteckningPath.Location = new System.Drawing.Point(532, 242);
            this.btnAnteckningPath.Name = "btnAnteckningPath";
            this.btnAnteckningPath.Size = new System.Drawing.Size(28, 23);
            this.btnAnteckningPath.TabIndex = 3;
            this.btnAnteckningPath.Text = "...";
            this.btnAnteckningPath.UseVisualStyleBackColor = true;
            this.btnAnteckningPath.Click += new System.EventHandler(this.btnAnteckningPath_Click);
            // 
            // StegTjansteanteckning
            // 
            this.Controls.Add(this.btnAnteckningPath);
            this.Controls.Add(this.txtAnteckningPath);
            this.Name = "StegTjansteanteckning";
            this.Load += new System.EventHandler(this.StegTjansteanteckning_Load);
            this.VisibleChanged += new System.EventHandler(this.StegTjansteanteckning_VisibleChanged);
            this.Controls.SetChildIndex(this.richStegbeskrivning, 0);
            this.Controls.SetChildIndex(this.txtAnteckningPath, 0);
            this.Controls.SetChildIndex(this.btnAnteckningPath, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
