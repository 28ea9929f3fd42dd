/*
 * A wizard step that chooses between creating a new database and creating none; "none" is selected
 * from the start. Next rejects an empty name when a new database is chosen. Otherwise it stores
 * the name in Engine.ValdDatabas and calls NastaSteg. When Globals.EndastImportTillLeveransdatabas
 * is set, the constructor preselects the new-database option.
 */
using System.ComponentModel;

namespace Soldatec.Windows.Applications.Kontrollramverk;

public class StegImport : StegKontrollMall
{
	private IContainer components;
	private RadioButton radioBtnNyDatabas;
	private TextBox txtNyDb;
	private Label label1;
	private RadioButton rdbIngenDatabas;

	public StegImport()
	{
		InitializeComponent();

		//Om man endast vill importera metadata mot databasen och hoppa över alla andra kontroller.
		if (Globals.EndastImportTillLeveransdatabas)
		{
			this.radioBtnNyDatabas.Checked = true;
		}
	}

	public bool ValtAttSkapaNyDb => this.radioBtnNyDatabas.Checked;

	public bool IngenAtgard => this.rdbIngenDatabas.Checked;

	protected override void btnNextStep_Click(object sender, EventArgs e)
	{
		// Runs before the cursor changes. Only an empty name is rejected; the text is not trimmed.
		if (radioBtnNyDatabas.Checked && string.IsNullOrEmpty(this.txtNyDb.Text))
		{
			MessageBox.Show("Om du väljer att skapa en ny databas måste du ange ett namn");
			return;
		}

		this.Cursor = Cursors.WaitCursor;

		try
		{
			// Both radio buttons share one container, so at most one of the two branches runs.
			if (this.radioBtnNyDatabas.Checked)
			{
				// Later steps read the chosen name from the shared Engine.ValdDatabas, so it must
				// be set before NastaSteg.
				Engine.ValdDatabas = this.txtNyDb.Text;
				NastaSteg();
			}

			if (rdbIngenDatabas.Checked)
			{
				NastaSteg();
			}
		}
		finally
		{
			this.Cursor = Cursors.Default;
		}
	}

	private void StegImport_Load(object sender, EventArgs e)
	{
		this.MinskaBeskrivningshojd(110);
	}

	private void txtNyDb_Enter(object sender, EventArgs e)
	{
		// Entering the name box selects the new-database option, so typing a name also switches
		// the choice.
		this.radioBtnNyDatabas.Checked = true;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}

		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.radioBtnNyDatabas = new RadioButton();
		this.txtNyDb = new TextBox();
		this.label1 = new Label();
		this.rdbIngenDatabas = new RadioButton();
		this.SuspendLayout();
		//
		// radioBtnNyDatabas
		//
		this.radioBtnNyDatabas.AutoSize = true;
		this.radioBtnNyDatabas.Location = new System.Drawing.Point(158, 210);
		this.radioBtnNyDatabas.Name = "radioBtnNyDatabas";
		this.radioBtnNyDatabas.Size = new System.Drawing.Size(136, 20);
		this.radioBtnNyDatabas.TabIndex = 3;
		this.radioBtnNyDatabas.Text = "Skapa ny databas";
		this.radioBtnNyDatabas.UseVisualStyleBackColor = true;
		//
		// txtNyDb
		//
		this.txtNyDb.Location = new System.Drawing.Point(245, 229);
		this.txtNyDb.Name = "txtNyDb";
		this.txtNyDb.Size = new System.Drawing.Size(315, 22);
		this.txtNyDb.TabIndex = 5;
		this.txtNyDb.Enter += new EventHandler(this.txtNyDb_Enter);
		//
		// label1
		//
		this.label1.AutoSize = true;
		this.label1.Location = new System.Drawing.Point(192, 232);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(47, 16);
		this.label1.TabIndex = 7;
		this.label1.Text = "Namn:";
		//
		// rdbIngenDatabas
		//
		this.rdbIngenDatabas.AutoSize = true;
		this.rdbIngenDatabas.Checked = true;
		this.rdbIngenDatabas.Location = new System.Drawing.Point(158, 184);
		this.rdbIngenDatabas.Name = "rdbIngenDatabas";
		this.rdbIngenDatabas.Size = new System.Drawing.Size(229, 20);
		this.rdbIngenDatabas.TabIndex = 9;
		this.rdbIngenDatabas.TabStop = true;
		this.rdbIngenDatabas.Text = "Ingen databas kommer att skapas";
		this.rdbIngenDatabas.UseVisualStyleBackColor = true;
		//
		// StegImport
		//
		this.Controls.Add(this.rdbIngenDatabas);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.txtNyDb);
		this.Controls.Add(this.radioBtnNyDatabas);
		this.Name = "StegImport";
		this.Load += new EventHandler(this.StegImport_Load);
		this.Controls.SetChildIndex(this.radioBtnNyDatabas, 0);
		this.Controls.SetChildIndex(this.txtNyDb, 0);
		this.Controls.SetChildIndex(this.label1, 0);
		this.Controls.SetChildIndex(this.rdbIngenDatabas, 0);
		this.ResumeLayout(false);
		this.PerformLayout();
	}
}
