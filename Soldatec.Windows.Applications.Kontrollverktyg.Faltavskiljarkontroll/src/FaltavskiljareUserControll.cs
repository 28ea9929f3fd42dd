/*
 * A user control that lets the user pick a file, samples its first lines to guess the field
 * separator and the quote character, and presets its own radio buttons, combo and text box from
 * that guess. A file pick runs btnHamtaFil_Click, then HittaFaltavskiljare, which reads the
 * sample, calls LetaEfterFastaFaltAvskiljare and then LetaEftertextAvgransare, and finally
 * ChangeGroupBox1Status, whose radio changes fire the CheckedChanged handlers that enable the
 * matching inputs. After each pick the control raises LaddaFil, and the Kontrollera button raises
 * StartaAnalys. The log button opens LoggFilnamn in an external editor.
 */
#pragma warning disable 1591
using System;
using System.Text;
using System.Windows.Forms;

namespace Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll
{
    /// <summary>
    /// Most controls are public fields, so code outside the class can read the chosen separator and
    /// quote settings directly.
    /// </summary>
    public class FaltavskiljareUserControll : UserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Starts disabled. btnHamtaFil_Click enables it after every dialog, including a cancelled
        /// one.
        /// </summary>
        public System.Windows.Forms.Button btnStartaAnalysera;
        private System.Windows.Forms.GroupBox groupBox2;
        public System.Windows.Forms.RadioButton rbtIngenTextavgransare;
        public System.Windows.Forms.RadioButton rbtEnkelCitat;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.Label label3;
        public System.Windows.Forms.ComboBox cBoxAnnanFaltavskiljare;
        /// <summary>
        /// Limited to three characters. A detected comma or semicolon is written here instead of
        /// being selected in the combo.
        /// </summary>
        public System.Windows.Forms.TextBox txtAnnanFaltavskiljare;
        public System.Windows.Forms.RadioButton rbtAnnanFaltavskiljare;
        /// <summary>
        /// Its SelectedIndex is set from Globals.GetIndexNrtillCboxFastaFaltavskiljare when a
        /// predefined separator other than comma or semicolon is detected.
        /// </summary>
        public System.Windows.Forms.ComboBox cboxFastaFaltavskiljare;
        public System.Windows.Forms.RadioButton rbtFastaFaltavskiljare;
        private System.Windows.Forms.Button btnHamtaFil;
        public System.Windows.Forms.TextBox txtFilnamn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.RadioButton rbtCitationstecken;
        private System.Windows.Forms.CheckBox checkLogg;
        private System.Windows.Forms.Button btnExternalEditor;

        public bool FastFaltavskiljare = true;

        public FaltavskiljareUserControll()
        {
            // Detta anrop behövs för Windows Form-designern.
            InitializeComponent();
        }

        /// <summary> 
        /// Rensa alla använda resurser.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed only on an explicit Dispose call, not during finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Komponent Designer-genererad kod

        /// <summary> 
        /// Metoden InitializeComponent krävs för Designer-stöd - ändra inte
        /// innehållet i denna metod med kodredigerraren.
        /// </summary>   
        private void InitializeComponent()
        {
            this.btnStartaAnalysera = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbtIngenTextavgransare = new System.Windows.Forms.RadioButton();
            this.rbtCitationstecken = new System.Windows.Forms.RadioButton();
            this.rbtEnkelCitat = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cBoxAnnanFaltavskiljare = new System.Windows.Forms.ComboBox();
            this.txtAnnanFaltavskiljare = new System.Windows.Forms.TextBox();
            this.rbtAnnanFaltavskiljare = new System.Windows.Forms.RadioButton();
            this.cboxFastaFaltavskiljare = new System.Windows.Forms.ComboBox();
            this.rbtFastaFaltavskiljare = new System.Windows.Forms.RadioButton();
            this.btnHamtaFil = new System.Windows.Forms.Button();
            this.txtFilnamn = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.checkLogg = new System.Windows.Forms.CheckBox();
            this.btnExternalEditor = new System.Windows.Forms.Button();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnStartaAnalysera
            // 
            this.btnStartaAnalysera.Enabled = false;
            this.btnStartaAnalysera.Location = new System.Drawing.Point(198, 197);
            this.btnStartaAnalysera.Name = "btnStartaAnalysera";
            this.btnStartaAnalysera.Size = new System.Drawing.Size(114, 23);
            this.btnStartaAnalysera.TabIndex = 16;
            this.btnStartaAnalysera.Text = "Kontrollera";
            this.btnStartaAnalysera.UseVisualStyleBackColor = true;
            this.btnStartaAnalysera.Click += new System.EventHandler(this.btnStartaAnalysera_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbtIngenTextavgransare);
            this.groupBox2.Controls.Add(this.rbtCitationstecken);
            this.groupBox2.Controls.Add(this.rbtEnkelCitat);
            this.groupBox2.Location = new System.Drawing.Point(261, 65);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(230, 128);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Textavgränsare";
            // 
            // rbtIngenTextavgransare
            // 
            this.rbtIngenTextavgransare.AccessibleName = "";
            this.rbtIngenTextavgransare.AutoSize = true;
            this.rbtIngenTextavgransare.Checked = true;
            this.rbtIngenTextavgransare.Location = new System.Drawing.Point(36, 79);
            this.rbtIngenTextavgransare.Name = "rbtIngenTextavgransare";
            this.rbtIngenTextavgransare.Size = new System.Drawing.Size(125, 17);
            this.rbtIngenTextavgransare.TabIndex = 10;
            this.rbtIngenTextavgransare.TabStop = true;
            this.rbtIngenTextavgransare.Text = "Ingen textavgränsare";
            this.rbtIngenTextavgransare.UseVisualStyleBackColor = true;
            // 
            // rbtCitationstecken
            // 
            this.rbtCitationstecken.AccessibleName = "";
            this.rbtCitationstecken.AutoSize = true;
            this.rbtCitationstecken.Location = new System.Drawing.Point(36, 32);
            this.rbtCitationstecken.Name = "rbtCitationstecken";
            this.rbtCitationstecken.Size = new System.Drawing.Size(112, 17);
            this.rbtCitationstecken.TabIndex = 9;
            this.rbtCitationstecken.Text = "Citationstecken (\")";
            this.rbtCitationstecken.UseVisualStyleBackColor = true;
            // 
            // rbtEnkelCitat
            // 
            this.rbtEnkelCitat.AccessibleName = "";
            this.rbtEnkelCitat.AutoSize = true;
            this.rbtEnkelCitat.Location = new System.Drawing.Point(36, 56);
            this.rbtEnkelCitat.Name = "rbtEnkelCitat";
            this.rbtEnkelCitat.Size = new System.Drawing.Size(141, 17);
            this.rbtEnkelCitat.TabIndex = 8;
            this.rbtEnkelCitat.Text = "Enkelt citationstecken (\')";
            this.rbtEnkelCitat.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.cBoxAnnanFaltavskiljare);
            this.groupBox1.Controls.Add(this.txtAnnanFaltavskiljare);
            this.groupBox1.Controls.Add(this.rbtAnnanFaltavskiljare);
            this.groupBox1.Controls.Add(this.cboxFastaFaltavskiljare);
            this.groupBox1.Controls.Add(this.rbtFastaFaltavskiljare);
            this.groupBox1.Location = new System.Drawing.Point(20, 65);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(230, 128);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Fältavskiljare";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(149, 93);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Tecken:";
            // 
            // cBoxAnnanFaltavskiljare
            // 
            this.cBoxAnnanFaltavskiljare.FormattingEnabled = true;
            this.cBoxAnnanFaltavskiljare.Location = new System.Drawing.Point(23, 90);
            this.cBoxAnnanFaltavskiljare.Name = "cBoxAnnanFaltavskiljare";
            this.cBoxAnnanFaltavskiljare.Size = new System.Drawing.Size(121, 21);
            this.cBoxAnnanFaltavskiljare.TabIndex = 9;
            // 
            // txtAnnanFaltavskiljare
            // 
            this.txtAnnanFaltavskiljare.Enabled = false;
            this.txtAnnanFaltavskiljare.Location = new System.Drawing.Point(197, 90);
            this.txtAnnanFaltavskiljare.MaxLength = 3;
            this.txtAnnanFaltavskiljare.Name = "txtAnnanFaltavskiljare";
            this.txtAnnanFaltavskiljare.Size = new System.Drawing.Size(23, 20);
            this.txtAnnanFaltavskiljare.TabIndex = 8;
            // 
            // rbtAnnanFaltavskiljare
            // 
            this.rbtAnnanFaltavskiljare.AutoSize = true;
            this.rbtAnnanFaltavskiljare.Location = new System.Drawing.Point(6, 69);
            this.rbtAnnanFaltavskiljare.Name = "rbtAnnanFaltavskiljare";
            this.rbtAnnanFaltavskiljare.Size = new System.Drawing.Size(83, 17);
            this.rbtAnnanFaltavskiljare.TabIndex = 7;
            this.rbtAnnanFaltavskiljare.Text = "Annat värde";
            this.rbtAnnanFaltavskiljare.UseVisualStyleBackColor = true;
            this.rbtAnnanFaltavskiljare.CheckedChanged += new System.EventHandler(this.rbtAnnanFaltavskiljare_CheckedChanged);
            // 
            // cboxFastaFaltavskiljare
            // 
            this.cboxFastaFaltavskiljare.FormattingEnabled = true;
            this.cboxFastaFaltavskiljare.Location = new System.Drawing.Point(23, 42);
            this.cboxFastaFaltavskiljare.Name = "cboxFastaFaltavskiljare";
            this.cboxFastaFaltavskiljare.Size = new System.Drawing.Size(121, 21);
            this.cboxFastaFaltavskiljare.TabIndex = 6;
            // 
            // rbtFastaFaltavskiljare
            // 
            this.rbtFastaFaltavskiljare.AutoSize = true;
            this.rbtFastaFaltavskiljare.Checked = true;
            this.rbtFastaFaltavskiljare.Location = new System.Drawing.Point(6, 19);
            this.rbtFastaFaltavskiljare.Name = "rbtFastaFaltavskiljare";
            this.rbtFastaFaltavskiljare.Size = new System.Drawing.Size(128, 17);
            this.rbtFastaFaltavskiljare.TabIndex = 5;
            this.rbtFastaFaltavskiljare.TabStop = true;
            this.rbtFastaFaltavskiljare.Text = "Fördefinierade värden";
            this.rbtFastaFaltavskiljare.UseVisualStyleBackColor = true;
            this.rbtFastaFaltavskiljare.CheckedChanged += new System.EventHandler(this.rbtFastaFaltavskiljare_CheckedChanged);
            // 
            // btnHamtaFil
            // 
            this.btnHamtaFil.Location = new System.Drawing.Point(330, 37);
            this.btnHamtaFil.Name = "btnHamtaFil";
            this.btnHamtaFil.Size = new System.Drawing.Size(25, 23);
            this.btnHamtaFil.TabIndex = 13;
            this.btnHamtaFil.Text = "...";
            this.btnHamtaFil.UseVisualStyleBackColor = true;
            this.btnHamtaFil.Click += new System.EventHandler(this.btnHamtaFil_Click);
            // 
            // txtFilnamn
            // 
            this.txtFilnamn.Location = new System.Drawing.Point(54, 39);
            this.txtFilnamn.Name = "txtFilnamn";
            this.txtFilnamn.Size = new System.Drawing.Size(270, 20);
            this.txtFilnamn.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Fil";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(176, 13);
            this.label1.TabIndex = 10;
            this.label1.Text = "Hämta fil för kontroll av fältavskiljare";
            // 
            // checkLogg
            // 
            this.checkLogg.AutoSize = true;
            this.checkLogg.Location = new System.Drawing.Point(391, 18);
            this.checkLogg.Name = "checkLogg";
            this.checkLogg.Size = new System.Drawing.Size(87, 17);
            this.checkLogg.TabIndex = 17;
            this.checkLogg.Text = "Skapa loggfil";
            this.checkLogg.UseVisualStyleBackColor = true;
            // 
            // btnExternalEditor
            // 
            this.btnExternalEditor.Image = global::Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll.Resource.logg;
            this.btnExternalEditor.Location = new System.Drawing.Point(432, 198);
            this.btnExternalEditor.Name = "btnExternalEditor";
            this.btnExternalEditor.Size = new System.Drawing.Size(59, 22);
            this.btnExternalEditor.TabIndex = 18;
            this.btnExternalEditor.TabStop = false;
            this.btnExternalEditor.UseVisualStyleBackColor = true;
            this.btnExternalEditor.Visible = false;
            this.btnExternalEditor.Click += new System.EventHandler(this.btnExternalEditor_Click);
            // 
            // FaltavskiljareUserControll
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnExternalEditor);
            this.Controls.Add(this.checkLogg);
            this.Controls.Add(this.btnStartaAnalysera);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnHamtaFil);
            this.Controls.Add(this.txtFilnamn);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "FaltavskiljareUserControll";
            this.Size = new System.Drawing.Size(508, 226);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Events
        /// <summary>
        /// Browsable(true) lists the event in the designer's property grid. It is raised at the end
        /// of every file pick.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public event System.EventHandler LaddaFil;

        /// <summary>
        /// Raised only when a handler is attached, with the Kontrollera button as sender.
        /// </summary>
        public event System.EventHandler StartaAnalys;

        #endregion

        /// <summary>
        /// Set from outside the class. btnExternalEditor_Click wraps it in double quotes as the
        /// editor argument.
        /// </summary>
        public string LoggFilnamn { get; set; }
        /// <summary>
        /// Reads the checkbox at the moment of access, so the value reflects the user's latest
        /// choice.
        /// </summary>
        public bool LoggTillFil 
        { 
            get 
            { 
                return checkLogg.Checked; 
            } 
        }

        /// <summary>
        /// Shows or hides the log button, which is hidden after InitializeComponent.
        /// </summary>
        public bool LoggKnappen
        {
            get
            {
                return btnExternalEditor.Visible;
            }
            set
            {
                btnExternalEditor.Visible = value;
            }
        }

        private void btnStartaAnalysera_Click(object sender, EventArgs e)
        {
            if (StartaAnalys != null)
                StartaAnalys(sender, e);
        }

        private void btnHamtaFil_Click(object sender, EventArgs e)
        {
            // Stays empty when the dialog is cancelled, which makes HittaFaltavskiljare return
            // null.
            string filnamn = "";

            //Öppna en dialog och låt användaren söka efter filen
            OpenFileDialog open = new OpenFileDialog();

            if (open.ShowDialog(this) == DialogResult.OK)
            {
                filnamn = open.FileName;
                //Skriv sökvägen och filnamnet i textrutan
                txtFilnamn.Text = filnamn;
            }
            open.Dispose();

            // The reader for the separator guess runs even after a cancelled dialog, using an
            // empty name. That case yields null.
            char? fastaTeckenAvgransare = HittaFaltavskiljare(filnamn);
            // Comma and semicolon go to the free-text "other value" box rather than the combo.
            if (fastaTeckenAvgransare != null && (fastaTeckenAvgransare != ',' && fastaTeckenAvgransare != ';'))
            {
                // Example: '|' selects "Fördefinierade värden", combo index 3, and clears the
                // free-text box.
                ChangeGroupBox1Status(true);
                // Any unmatched character maps to index 0, so the combo must hold its items in the
                // order used by Globals.GetIndexNrtillCboxFastaFaltavskiljare.
                this.cboxFastaFaltavskiljare.SelectedIndex = Globals.GetIndexNrtillCboxFastaFaltavskiljare(fastaTeckenAvgransare);
                this.txtAnnanFaltavskiljare.Text = "";


            }
            else if (fastaTeckenAvgransare != null && (fastaTeckenAvgransare == ',' || fastaTeckenAvgransare == ';'))
            {
                // Example: ';' selects "Annat värde" and puts ";" in the free-text box.
                ChangeGroupBox1Status(false);
                this.txtAnnanFaltavskiljare.Text = fastaTeckenAvgransare.ToString();
            }
            else if (fastaTeckenAvgransare == null)
            {
                // A cancelled dialog, an unreadable file or a file with no predefined separator
                // also lands here, switching to "Annat värde" with an empty box.
                ChangeGroupBox1Status(false);
                this.txtAnnanFaltavskiljare.Text = "";
            }
            // Enabled whatever the detection result was, so the user can still run the check after
            // a failed guess.
            this.btnStartaAnalysera.Enabled = true;
            // Raised without a null check, so the host has to subscribe to LaddaFil before the
            // user picks a file.
            LaddaFil(sender, e);
        }
        /// <summary>
        /// Sets both radio buttons explicitly, and their CheckedChanged handlers then enable the
        /// matching inputs.
        /// </summary>
        private void ChangeGroupBox1Status(bool fastAvskiljareFinns)
        {
            // Both buttons sit in groupBox1, so checking one already unchecks the other. The
            // explicit pair keeps the state clear either way.
            if (fastAvskiljareFinns)
            {
                this.rbtAnnanFaltavskiljare.Checked = false;
                rbtFastaFaltavskiljare.Checked = true;
            }
            else
            {
                this.rbtAnnanFaltavskiljare.Checked = true;
                rbtFastaFaltavskiljare.Checked = false;
            }
        }

        #region Släpp in det som är kod och som ska kunna köra utanför klassen i Windows forms projektet!
        /// <summary>
        /// Besides returning the guess, this sets the quote radio buttons as a side effect. It
        /// returns null for an empty or null name, when no predefined separator is found, or after
        /// a read error.
        /// </summary>
        public char? HittaFaltavskiljare(string txtfil)
        {
            System.IO.StreamReader sr = null;
            char? foundFaltavskiljare = null;

            // Nothing is read when no file was picked or the dialog was cancelled, so the result
            // stays null and the caller falls into its null branch.
            if (txtfil != null && txtfil != "")
            {
                // Reads at most this many lines. A missing AntalRader key converts to 0, giving an
                // empty array, so no separator is found.
                int numberOfLines = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["AntalRader"]);
                // The array length is the configured line count, not the file's length.
                string[] rad = new string[numberOfLines];
                try
                {
                    // The true argument lets a byte order mark override Windows-1252.
                    sr = new System.IO.StreamReader(txtfil, System.Text.Encoding.GetEncoding(1252), true);
                    // When the file has fewer lines than requested, the remaining slots stay null
                    // and later loops skip them.
                    for (int n = 0; n < numberOfLines; n++)
                    {
                        // Peek returns -1 at the end of the stream. The loop keeps running without
                        // reading, so short files leave trailing null slots.
                        if (sr.Peek() != -1)
                            rad[n] = sr.ReadLine();
                    }
                    // Only null slots are skipped later, so empty lines are passed on as empty
                    // strings.
                    foundFaltavskiljare = LetaEfterFastaFaltAvskiljare(rad);
                    if (foundFaltavskiljare != null)
                    {
                        // Quote detection only runs when a separator was found, because it needs
                        // that separator to tell where a cell ends.
                        LetaEftertextAvgransare(rad, foundFaltavskiljare, rad.Count(r => r != null));
                    }
                    else
                        this.rbtIngenTextavgransare.Checked = true;
                }
                catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
                {
                    // At this point no separator has been assigned yet, because all reading
                    // happens before detection, so the return value is null.
                    MessageBox.Show("Det gick inte att öppna filen. kontrollera om filen '" + txtfil + "' finns och inte är upptagen av något annat program");
                    return foundFaltavskiljare;
                }
                finally { if (sr != null) sr.Close(); }
            }

            return foundFaltavskiljare;
        }

        /// <summary>
        /// Picks whichever predefined separator occurs most often on a single line across the
        /// sample. Ties keep the separator found first. Example: lines "a|b|c" and "a#b" give '|'
        /// with count 2.
        /// </summary>
        private char? LetaEfterFastaFaltAvskiljare(string[] rad)
        {
            // This best count spans all lines and all separators. It is a maximum for a single
            // line, never a sum across lines.
            int avskiljareAntal = 0;
            char? foundFaltavskiljare = null;
            int antalMedFaltavskiljaren = 0;
            foreach (string textrad in rad)
            {
                if (textrad != null)
                {
                    // Each access to the property builds a new dictionary, so one is created per
                    // sample line.
                    foreach (var avskiljare in Globals.FastFaltavskiljarLista)
                    {
                        // The count restarts for every separator on every line.
                        antalMedFaltavskiljaren = 0;
                        foreach (char c in textrad)
                        {
                            if (c == avskiljare.Key)
                            {
                                antalMedFaltavskiljaren++;
                            }
                            // This check runs on every character, but the best count only rises
                            // right after a match, so c is always the separator being counted.
                            if (antalMedFaltavskiljaren > avskiljareAntal)
                            {
                                // Example: for "a;b,c,d", ';' reaches 1 and becomes the best. ','
                                // then reaches 2, which beats 1, so ',' is returned.
                                avskiljareAntal = antalMedFaltavskiljaren;
                                foundFaltavskiljare = c;
                            }
                        }
                    }
                }
            }
            return foundFaltavskiljare;
        }

        /// <summary>
        /// Guesses the quote character. It starts from "no quote" and only switches when a quoted
        /// cell closes on enough sample lines.
        /// </summary>
        private void LetaEftertextAvgransare(string[] rad, char? tecken, int numberOfLines)
        {
            // Starts at 1, so a quote closing on the first line already settles the choice when
            // numberOfLines is 1.
            int antalRaderMedMoj = 1;
            // Marks that the current line had at least one closing quote, so the line is counted
            // once however many cells close on it.
            bool radSlut = false;
            // Set once a quote opens a cell at the start of the line or right after the separator.
            bool nyCell = false;
            // Reset first, so "no quote" stays selected when no line meets the count.
            this.rbtIngenTextavgransare.Checked = true;
            foreach (string textrad in rad)
            {
                if (textrad != null)
                {
                    char[] raden = textrad.ToCharArray();
                    for (int k = 0; k < raden.Length; k++)
                    {
                        char c = raden[k];
                        // While a cell is open, the opening checks are skipped and every quote is
                        // tested as a possible close.
                        if (nyCell)
                        {
                            // A quote counts as closing a cell only when it is followed by the
                            // separator or the end of the line.
                            if ((c == '"') && ((raden.Length == k + 1) || ((k + 1 < raden.Length) && (raden[k + 1] == tecken))))
                            {
                                // The choice is only committed once the count of lines with a
                                // closing quote reaches numberOfLines. Until then the line is just
                                // counted.
                                if (antalRaderMedMoj == numberOfLines)
                                {
                                    this.rbtCitationstecken.Checked = true;
                                    return;
                                }
                                else
                                    radSlut = true;
                            }
                            else if ((c == '\'') && ((raden.Length == k + 1) || ((k + 1 < raden.Length) && (raden[k + 1] == tecken))))
                            {
                                if (antalRaderMedMoj == numberOfLines)
                                {
                                    this.rbtEnkelCitat.Checked = true;
                                    return;
                                }
                                else
                                    radSlut = true;
                            }
                        }
                        else if (k > 0)
                        {
                            // A quote directly after the separator opens a new cell, and the next
                            // matching quote may close it.
                            if (raden[k - 1] == tecken && (c == '"' || c == '\''))
                            {
                                nyCell = true;
                            }
                        }
                        else if (k == 0 && (c == '"' || c == '\''))
                        {
                            nyCell = true;
                        }
                    }
                }
                // Cell state is reset for each line, so only lines with a closing quote are counted.
                nyCell = false;
                // Null slots also pass through here, which resets the flags without adding to the
                // count.
                if (radSlut)
                    antalRaderMedMoj += 1;
                radSlut = false;
            }
        }
        #endregion

        /// <summary>
        /// Runs both when the button becomes checked and when it becomes unchecked, and it does not
        /// read Checked.
        /// </summary>
        private void rbtFastaFaltavskiljare_CheckedChanged(object sender, EventArgs e)
        {
            this.cboxFastaFaltavskiljare.Enabled = true;
            this.cBoxAnnanFaltavskiljare.Enabled = false;
            this.txtAnnanFaltavskiljare.Enabled = false;
        }

        /// <summary>
        /// Also runs on both checking and unchecking, without reading Checked.
        /// </summary>
        private void rbtAnnanFaltavskiljare_CheckedChanged(object sender, EventArgs e)
        {
            this.cBoxAnnanFaltavskiljare.Enabled = true;
            this.txtAnnanFaltavskiljare.Enabled = true;
            this.cboxFastaFaltavskiljare.Enabled = false;

        }

        /// <summary>
        /// Falls back to notepad.exe when no editor is configured. The log file name is passed
        /// quoted as the only argument.
        /// </summary>
        private void btnExternalEditor_Click(object sender, EventArgs e)
        {
            string startProgram = null;
            // The getter already substitutes notepad.exe when the setting is missing, so this
            // branch covers an empty value.
            if (string.IsNullOrEmpty(Globals.ExternalEditor))
            {
                startProgram = "notepad.exe";
            }
            else
            {
                startProgram = Globals.ExternalEditor;
            }

            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = startProgram;
            // The quotes keep a path with spaces together as one argument. A null name gives an
            // argument of two quote characters.
            p.StartInfo.Arguments = "\"" + this.LoggFilnamn + "\"";            
            try
            {
                // Start throws Win32Exception when the program can't be found or launched, and
                // that case shows the message below.
                p.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                MessageBox.Show("Det gick inte att starta applikationen: "+Globals.ExternalEditor);
            }
            if (p != null)
                p.Dispose();
        }
        
    }

}
