using System.Windows.Forms;

namespace Soldatec.Windows.Applications.Kontrollramverk
{
    partial class Databasval
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioNyDb = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDatabasnamn = new System.Windows.Forms.TextBox();
            this.radioBefintligDb = new System.Windows.Forms.RadioButton();
            this.comboBoxDatabaser = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // radioNyDb
            // 
            this.radioNyDb.AutoSize = true;
            this.radioNyDb.Checked = true;
            this.radioNyDb.Location = new System.Drawing.Point(170, 61);
            this.radioNyDb.Name = "radioNyDb";
            this.radioNyDb.Size = new System.Drawing.Size(79, 17);
            this.radioNyDb.TabIndex = 0;
            this.radioNyDb.TabStop = true;
            this.radioNyDb.Text = "Ny databas";
            this.radioNyDb.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(205, 94);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Namn:";
            // 
            // txtDatabasnamn
            // 
            this.txtDatabasnamn.Location = new System.Drawing.Point(249, 91);
            this.txtDatabasnamn.Name = "txtDatabasnamn";
            this.txtDatabasnamn.Size = new System.Drawing.Size(261, 20);
            this.txtDatabasnamn.TabIndex = 2;
            // 
            // radioBefintligDb
            // 
            this.radioBefintligDb.AutoSize = true;
            this.radioBefintligDb.Location = new System.Drawing.Point(170, 154);
            this.radioBefintligDb.Name = "radioBefintligDb";
            this.radioBefintligDb.Size = new System.Drawing.Size(103, 17);
            this.radioBefintligDb.TabIndex = 3;
            this.radioBefintligDb.Text = "Befintlig databas";
            this.radioBefintligDb.UseVisualStyleBackColor = true;
            // 
            // comboBoxDatabaser
            // 
            this.comboBoxDatabaser.FormattingEnabled = true;
            this.comboBoxDatabaser.Location = new System.Drawing.Point(249, 198);
            this.comboBoxDatabaser.Name = "comboBoxDatabaser";
            this.comboBoxDatabaser.Size = new System.Drawing.Size(261, 21);
            this.comboBoxDatabaser.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(208, 201);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Namn:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(167, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(254, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Nu är det dags att importera de sekventiella filerna till en databas:";
            // 
            // Databasval
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxDatabaser);
            this.Controls.Add(this.radioBefintligDb);
            this.Controls.Add(this.txtDatabasnamn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.radioNyDb);
            this.Name = "Databasval";
            this.Size = new System.Drawing.Size(704, 300);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private RadioButton radioNyDb;
        private Label label1;
        private TextBox txtDatabasnamn;
        private RadioButton radioBefintligDb;
        private ComboBox comboBoxDatabaser;
        private Label label2;
        private Label label3;
    }
}
