/*
 * A wizard step that asks for the system's reference code before an Arkis import, or lets the user
 * skip the import with a checkbox. The Next button demands a non-blank reference code unless the
 * skip box is ticked, and then calls NastaSteg. Ticking the box disables both text boxes. Showing
 * the step re-applies that state and, in debug builds, fills in a sample code.
 */
using System.ComponentModel;

namespace Soldatec.Windows.Applications.Kontrollramverk;

public class StegArkisImport : StegKontrollMall
{
    private IContainer components;
    private TextBox txtAccession;
    private TextBox txtReferenskod;
    private Label label1;
    private Label label2;
    private CheckBox cBoxHoppaOverArkisImport;

    public StegArkisImport()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Hidden from the designer and not serialized, so the designer never writes the text box value
    /// into InitializeComponent.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string SystemetsReferenskod
    {
        get
        {
            return this.txtReferenskod.Text;
        }
        set
        {
            this.txtReferenskod.Text = value;
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string AccessionensReferenskod
    {
        get
        {
            return this.txtAccession.Text;
        }
        set
        {
            this.txtAccession.Text = value;
        }
    }

    /// <summary>
    /// True when the user chose to skip the Arkis import.
    /// </summary>
    public bool IngenAtgard => this.cBoxHoppaOverArkisImport.Checked;

    protected override void btnNextStep_Click(object sender, EventArgs e)
    {
        this.Cursor = Cursors.WaitCursor;

        try
        {
            if (!this.cBoxHoppaOverArkisImport.Checked)
            {
                // Trimmed only for this check, so a code of only spaces counts as missing.
                // SystemetsReferenskod still returns the untrimmed text.
                if (string.IsNullOrEmpty(this.txtReferenskod.Text.Trim()))
                {
                    GuiHelper.ShowStop("Du måste ange systemets referenskod!", "Kan inte fortsätta");
                    // Returning inside try still runs the finally block, so the cursor is
                    // restored.
                    return;
                }
            }

            this.NastaSteg();
        }
        finally
        {
            this.Cursor = Cursors.Default;
        }
    }

    private void StegArkisImport_Load(object sender, EventArgs e)
    {
        this.MinskaBeskrivningshojd(110);
    }

    private void cBoxHoppaOverArkisImport_CheckedChanged(object sender, EventArgs e)
    {
        this.txtAccession.Enabled = !this.cBoxHoppaOverArkisImport.Checked;
        this.txtReferenskod.Enabled = !this.cBoxHoppaOverArkisImport.Checked;
    }

    private void StegArkisImport_VisibleChanged(object sender, EventArgs e)
    {
        // Brings the enabled state of the text boxes back in line with the checkbox each time the
        // step is shown or hidden.
        cBoxHoppaOverArkisImport_CheckedChanged(sender, e);

        if (Engine.IsAssemblyDebugBuild)
        {
            if (string.IsNullOrEmpty(this.txtReferenskod.Text))
            {
                // Only in debug builds, and only when the box is empty, so a code the user typed
                // is never overwritten.
                this.txtReferenskod.Text = "SE/RA/12345/Arkivinformationspaket";
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// txtAccession and label2 sit at the same positions as txtReferenskod and label1 but start
    /// hidden, so only the reference-code pair shows.
    /// </summary>
    private void InitializeComponent()
    {
        this.txtAccession = new TextBox();
        this.txtReferenskod = new TextBox();
        this.label1 = new Label();
        this.label2 = new Label();
        this.cBoxHoppaOverArkisImport = new CheckBox();
        this.SuspendLayout();
        //
        // txtAccession
        //
        this.txtAccession.Location = new System.Drawing.Point(158, 230);
        this.txtAccession.Name = "txtAccession";
        this.txtAccession.Size = new System.Drawing.Size(402, 22);
        this.txtAccession.TabIndex = 3;
        this.txtAccession.Visible = false;
        //
        // txtReferenskod
        //
        this.txtReferenskod.Location = new System.Drawing.Point(158, 230);
        this.txtReferenskod.Name = "txtReferenskod";
        this.txtReferenskod.Size = new System.Drawing.Size(402, 22);
        this.txtReferenskod.TabIndex = 4;
        //
        // label1
        //
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(155, 211);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(185, 16);
        this.label1.TabIndex = 5;
        this.label1.Text = "Ange systemets referenskod: ";
        //
        // label2
        //
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(155, 211);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(256, 16);
        this.label2.TabIndex = 6;
        this.label2.Text = "Ange referenskod för accessionsregister: ";
        this.label2.Visible = false;
        //
        // cBoxHoppaOverArkisImport
        //
        this.cBoxHoppaOverArkisImport.AutoSize = true;
        this.cBoxHoppaOverArkisImport.Location = new System.Drawing.Point(158, 169);
        this.cBoxHoppaOverArkisImport.Name = "cBoxHoppaOverArkisImport";
        this.cBoxHoppaOverArkisImport.Size = new System.Drawing.Size(173, 20);
        this.cBoxHoppaOverArkisImport.TabIndex = 7;
        this.cBoxHoppaOverArkisImport.Text = "Hoppa över Arkis-import";
        this.cBoxHoppaOverArkisImport.UseVisualStyleBackColor = true;
        this.cBoxHoppaOverArkisImport.CheckedChanged += new EventHandler(this.cBoxHoppaOverArkisImport_CheckedChanged);
        //
        // StegArkisImport
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.cBoxHoppaOverArkisImport);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.txtReferenskod);
        this.Controls.Add(this.txtAccession);
        this.Name = "StegArkisImport";
        this.Load += new EventHandler(this.StegArkisImport_Load);
        this.VisibleChanged += new EventHandler(this.StegArkisImport_VisibleChanged);
        this.Controls.SetChildIndex(this.txtAccession, 0);
        this.Controls.SetChildIndex(this.txtReferenskod, 0);
        this.Controls.SetChildIndex(this.label1, 0);
        this.Controls.SetChildIndex(this.label2, 0);
        this.Controls.SetChildIndex(this.cBoxHoppaOverArkisImport, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
