/*
 * A step panel built on StegKontrollMall that adds a button for opening the file named by
 * Engine.LoggFilnamnDisplay in an external editor, which is Constants.ExternalEditor or
 * notepad.exe. The next-step click delegates to the NastaSteg action, and other code can enable or
 * disable the editor button.
 */
namespace Soldatec.Windows.Applications.Kontrollramverk;

public class StegVanligt : StegKontrollMall
{
	private System.ComponentModel.IContainer components = null;

	private System.Windows.Forms.Button btnExternalEditor;

	private System.Windows.Forms.ToolTip ExternalEditorTip;

	public StegVanligt()
	{
		InitializeComponent();
	}

	protected override void btnNextStep_Click(object sender, System.EventArgs e)
	{
		// The wait cursor is reset in finally, so an exception from NastaSteg cannot leave the
		// panel showing it.
		Cursor = System.Windows.Forms.Cursors.WaitCursor;
		try
		{
			this.NastaSteg.Invoke();
		}
		finally
		{
			Cursor = System.Windows.Forms.Cursors.Default;
		}
	}

	/// <summary>
	/// While disabled, user clicks on the editor button do not raise btnExternalEditor_Click.
	/// </summary>
	public void AvaktiveraLoggKnapp()
	{
		btnExternalEditor.Enabled = false;
	}

	public void AktiveraLoggKnapp()
	{
		btnExternalEditor.Enabled = true;
	}

	private void btnExternalEditor_Click(object sender, System.EventArgs e)
	{
		string externalEditor;
		// A null or empty setting falls back to notepad.exe.
		if (string.IsNullOrEmpty(Constants.ExternalEditor))
		{
			externalEditor = "notepad.exe";
		}
		else
		{
			externalEditor = Constants.ExternalEditor;
		}
		System.Diagnostics.Process process = new System.Diagnostics.Process();
		process.StartInfo.FileName = externalEditor;
		process.StartInfo.Arguments = Engine.LoggFilnamnDisplay;
		// If the editor cannot be started, the Win32Exception is caught and reported in a message
		// box rather than propagating from the click handler.
		try
		{
			process.Start();
		}
		catch (System.ComponentModel.Win32Exception)
		{
			System.Windows.Forms.MessageBox.Show("Det gick inte att starta applikationen: " + Constants.ExternalEditor);
		}
		// Dispose only releases this process handle; the started editor keeps running.
		process?.Dispose();
		ExternalEditorTip.SetToolTip(btnExternalEditor, "Visa arbetslogg i extern editor");
	}

	protected override void Dispose(bool disposing)
	{
		// components owns the tooltip, so disposing it disposes ExternalEditorTip.
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The button sits at (640, 271) and is kept out of the tab order. Child index 0 puts it in
	/// front of the controls that the base template adds.
	/// </summary>
	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		btnExternalEditor = new System.Windows.Forms.Button();
		ExternalEditorTip = new System.Windows.Forms.ToolTip(components);
		base.SuspendLayout();
		btnExternalEditor.Image = Soldatec.Windows.Applications.Kontrollramverk.Properties.Resources.loggfil;
		btnExternalEditor.Location = new System.Drawing.Point(640, 271);
		btnExternalEditor.Name = "btnExternalEditor";
		btnExternalEditor.Size = new System.Drawing.Size(65, 26);
		btnExternalEditor.TabIndex = 2;
		btnExternalEditor.TabStop = false;
		ExternalEditorTip.SetToolTip(btnExternalEditor, "Visa arbetslogg i extern editor");
		btnExternalEditor.UseVisualStyleBackColor = true;
		btnExternalEditor.Click += new System.EventHandler(btnExternalEditor_Click);
		base.Controls.Add(btnExternalEditor);
		base.Name = "StegVanligt";
		base.Controls.SetChildIndex(btnExternalEditor, 0);
		base.ResumeLayout(false);
	}
}
