namespace Soldatec.Windows.Applications.Kontrollverktyg.Presentation
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.fileLabel = new System.Windows.Forms.Label();
            this.fileTextBox = new System.Windows.Forms.TextBox();
            this.fileButton = new System.Windows.Forms.Button();
            this.pbLabel = new System.Windows.Forms.Label();
            this.pbTextBox = new System.Windows.Forms.TextBox();
            this.pbButton = new System.Windows.Forms.Button();
            this.exitButton = new System.Windows.Forms.Button();
            this.saveButton = new System.Windows.Forms.Button();
            this.resultGroupBox = new System.Windows.Forms.GroupBox();
            this.resultTextBox = new System.Windows.Forms.RichTextBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.helpButton = new System.Windows.Forms.Button();
            this.maxMinTabPage = new System.Windows.Forms.TabPage();
            this.lengthGroupBox = new System.Windows.Forms.GroupBox();
            this.nrToShowTextBox = new System.Windows.Forms.TextBox();
            this.nrToShowCheckBox = new System.Windows.Forms.CheckBox();
            this.fieldRadioButton = new System.Windows.Forms.RadioButton();
            this.postRadioButton = new System.Windows.Forms.RadioButton();
            this.fieldNameLabel = new System.Windows.Forms.Label();
            this.fieldNameTextBox = new System.Windows.Forms.TextBox();
            this.maxMinButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.postTabPage = new System.Windows.Forms.TabPage();
            this.separatorGroupBox = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.separateTextBox = new System.Windows.Forms.TextBox();
            this.separateCheckBox = new System.Windows.Forms.CheckBox();
            this.choiceGroupBox = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.chooseLineTextBox = new System.Windows.Forms.TextBox();
            this.chooseRowRadioButton = new System.Windows.Forms.RadioButton();
            this.randomRadioButton = new System.Windows.Forms.RadioButton();
            this.endCheckBox = new System.Windows.Forms.CheckBox();
            this.middleCheckBox = new System.Windows.Forms.CheckBox();
            this.beginningCheckBox = new System.Windows.Forms.CheckBox();
            this.choiceRadioButton = new System.Windows.Forms.RadioButton();
            this.showPostsButton = new System.Windows.Forms.Button();
            this.antalLabel = new System.Windows.Forms.Label();
            this.nrOfPostsTextBox = new System.Windows.Forms.TextBox();
            this.presentTabControl = new System.Windows.Forms.TabControl();
            this.resultGroupBox.SuspendLayout();
            this.maxMinTabPage.SuspendLayout();
            this.lengthGroupBox.SuspendLayout();
            this.postTabPage.SuspendLayout();
            this.separatorGroupBox.SuspendLayout();
            this.choiceGroupBox.SuspendLayout();
            this.presentTabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileLabel
            // 
            this.fileLabel.AutoSize = true;
            this.fileLabel.Location = new System.Drawing.Point(12, 17);
            this.fileLabel.Name = "fileLabel";
            this.fileLabel.Size = new System.Drawing.Size(88, 13);
            this.fileLabel.TabIndex = 0;
            this.fileLabel.Text = "Fil att presentera:";
            // 
            // fileTextBox
            // 
            this.fileTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileTextBox.Location = new System.Drawing.Point(97, 12);
            this.fileTextBox.Name = "fileTextBox";
            this.fileTextBox.Size = new System.Drawing.Size(374, 20);
            this.fileTextBox.TabIndex = 1;
            // 
            // fileButton
            // 
            this.fileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fileButton.Location = new System.Drawing.Point(477, 10);
            this.fileButton.Name = "fileButton";
            this.fileButton.Size = new System.Drawing.Size(75, 23);
            this.fileButton.TabIndex = 2;
            this.fileButton.Text = "Hämta fil";
            this.fileButton.UseVisualStyleBackColor = true;
            this.fileButton.Click += new System.EventHandler(this.fileButton_Click);
            // 
            // pbLabel
            // 
            this.pbLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbLabel.AutoSize = true;
            this.pbLabel.Location = new System.Drawing.Point(569, 15);
            this.pbLabel.Name = "pbLabel";
            this.pbLabel.Size = new System.Drawing.Size(85, 13);
            this.pbLabel.TabIndex = 3;
            this.pbLabel.Text = "Postbeskrivning:";
            // 
            // pbTextBox
            // 
            this.pbTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbTextBox.Location = new System.Drawing.Point(652, 10);
            this.pbTextBox.Name = "pbTextBox";
            this.pbTextBox.Size = new System.Drawing.Size(233, 20);
            this.pbTextBox.TabIndex = 3;
            // 
            // pbButton
            // 
            this.pbButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbButton.Location = new System.Drawing.Point(891, 10);
            this.pbButton.Name = "pbButton";
            this.pbButton.Size = new System.Drawing.Size(75, 23);
            this.pbButton.TabIndex = 4;
            this.pbButton.Text = "Hämta PB";
            this.pbButton.UseVisualStyleBackColor = true;
            this.pbButton.Click += new System.EventHandler(this.pbButton_Click);
            // 
            // exitButton
            // 
            this.exitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.exitButton.Location = new System.Drawing.Point(891, 402);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(75, 23);
            this.exitButton.TabIndex = 17;
            this.exitButton.Text = "Avsluta";
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.Location = new System.Drawing.Point(791, 402);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 16;
            this.saveButton.Text = "Spara";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // resultGroupBox
            // 
            this.resultGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultGroupBox.Controls.Add(this.resultTextBox);
            this.resultGroupBox.Location = new System.Drawing.Point(15, 108);
            this.resultGroupBox.Name = "resultGroupBox";
            this.resultGroupBox.Size = new System.Drawing.Size(955, 288);
            this.resultGroupBox.TabIndex = 9;
            this.resultGroupBox.TabStop = false;
            this.resultGroupBox.Text = "Resultat";
            // 
            // resultTextBox
            // 
            this.resultTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultTextBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultTextBox.Location = new System.Drawing.Point(6, 19);
            this.resultTextBox.Name = "resultTextBox";
            this.resultTextBox.Size = new System.Drawing.Size(943, 263);
            this.resultTextBox.TabIndex = 0;
            this.resultTextBox.Text = "";
            this.resultTextBox.WordWrap = false;
            // 
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.FileName = "2";
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.helpButton.Location = new System.Drawing.Point(688, 402);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(75, 23);
            this.helpButton.TabIndex = 18;
            this.helpButton.Text = "Hjälp";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // maxMinTabPage
            // 
            this.maxMinTabPage.Controls.Add(this.lengthGroupBox);
            this.maxMinTabPage.Controls.Add(this.fieldNameLabel);
            this.maxMinTabPage.Controls.Add(this.fieldNameTextBox);
            this.maxMinTabPage.Controls.Add(this.maxMinButton);
            this.maxMinTabPage.Controls.Add(this.label1);
            this.maxMinTabPage.Location = new System.Drawing.Point(4, 22);
            this.maxMinTabPage.Name = "maxMinTabPage";
            this.maxMinTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.maxMinTabPage.Size = new System.Drawing.Size(947, 38);
            this.maxMinTabPage.TabIndex = 2;
            this.maxMinTabPage.Text = "Post- och fältlängder";
            this.maxMinTabPage.UseVisualStyleBackColor = true;
            // 
            // lengthGroupBox
            // 
            this.lengthGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lengthGroupBox.Controls.Add(this.nrToShowTextBox);
            this.lengthGroupBox.Controls.Add(this.nrToShowCheckBox);
            this.lengthGroupBox.Controls.Add(this.fieldRadioButton);
            this.lengthGroupBox.Controls.Add(this.postRadioButton);
            this.lengthGroupBox.Location = new System.Drawing.Point(267, 0);
            this.lengthGroupBox.Name = "lengthGroupBox";
            this.lengthGroupBox.Size = new System.Drawing.Size(411, 35);
            this.lengthGroupBox.TabIndex = 10;
            this.lengthGroupBox.TabStop = false;
            // 
            // nrToShowTextBox
            // 
            this.nrToShowTextBox.Enabled = false;
            this.nrToShowTextBox.Location = new System.Drawing.Point(366, 12);
            this.nrToShowTextBox.Name = "nrToShowTextBox";
            this.nrToShowTextBox.Size = new System.Drawing.Size(39, 20);
            this.nrToShowTextBox.TabIndex = 8;
            // 
            // nrToShowCheckBox
            // 
            this.nrToShowCheckBox.AutoSize = true;
            this.nrToShowCheckBox.Location = new System.Drawing.Point(258, 12);
            this.nrToShowCheckBox.Name = "nrToShowCheckBox";
            this.nrToShowCheckBox.Size = new System.Drawing.Size(102, 17);
            this.nrToShowCheckBox.TabIndex = 7;
            this.nrToShowCheckBox.Text = "Visa antal rader:";
            this.nrToShowCheckBox.UseVisualStyleBackColor = true;
            this.nrToShowCheckBox.CheckedChanged += new System.EventHandler(this.nrToShowCheckBox_CheckedChanged);
            // 
            // fieldRadioButton
            // 
            this.fieldRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldRadioButton.AutoSize = true;
            this.fieldRadioButton.Location = new System.Drawing.Point(142, 12);
            this.fieldRadioButton.Name = "fieldRadioButton";
            this.fieldRadioButton.Size = new System.Drawing.Size(110, 17);
            this.fieldRadioButton.TabIndex = 6;
            this.fieldRadioButton.TabStop = true;
            this.fieldRadioButton.Text = "Fält (max och min)";
            this.fieldRadioButton.UseVisualStyleBackColor = true;
            this.fieldRadioButton.CheckedChanged += new System.EventHandler(this.fieldRadioButton_CheckedChanged);
            // 
            // postRadioButton
            // 
            this.postRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.postRadioButton.AutoSize = true;
            this.postRadioButton.Location = new System.Drawing.Point(22, 13);
            this.postRadioButton.Name = "postRadioButton";
            this.postRadioButton.Size = new System.Drawing.Size(114, 17);
            this.postRadioButton.TabIndex = 5;
            this.postRadioButton.TabStop = true;
            this.postRadioButton.Text = "Post (max och min)";
            this.postRadioButton.UseVisualStyleBackColor = true;
            // 
            // fieldNameLabel
            // 
            this.fieldNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldNameLabel.AutoSize = true;
            this.fieldNameLabel.Location = new System.Drawing.Point(684, 15);
            this.fieldNameLabel.Name = "fieldNameLabel";
            this.fieldNameLabel.Size = new System.Drawing.Size(53, 13);
            this.fieldNameLabel.TabIndex = 7;
            this.fieldNameLabel.Text = "Fältnamn:";
            // 
            // fieldNameTextBox
            // 
            this.fieldNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldNameTextBox.Enabled = false;
            this.fieldNameTextBox.Location = new System.Drawing.Point(743, 11);
            this.fieldNameTextBox.Name = "fieldNameTextBox";
            this.fieldNameTextBox.Size = new System.Drawing.Size(117, 20);
            this.fieldNameTextBox.TabIndex = 9;
            // 
            // maxMinButton
            // 
            this.maxMinButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.maxMinButton.Location = new System.Drawing.Point(866, 9);
            this.maxMinButton.Name = "maxMinButton";
            this.maxMinButton.Size = new System.Drawing.Size(75, 23);
            this.maxMinButton.TabIndex = 10;
            this.maxMinButton.Text = "Visa";
            this.maxMinButton.UseVisualStyleBackColor = true;
            this.maxMinButton.Click += new System.EventHandler(this.maxMinButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(255, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Välj post eller fält, vid fält ange även önskat fältnamn";
            // 
            // postTabPage
            // 
            this.postTabPage.Controls.Add(this.separatorGroupBox);
            this.postTabPage.Controls.Add(this.choiceGroupBox);
            this.postTabPage.Controls.Add(this.showPostsButton);
            this.postTabPage.Controls.Add(this.antalLabel);
            this.postTabPage.Controls.Add(this.nrOfPostsTextBox);
            this.postTabPage.Location = new System.Drawing.Point(4, 22);
            this.postTabPage.Name = "postTabPage";
            this.postTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.postTabPage.Size = new System.Drawing.Size(947, 38);
            this.postTabPage.TabIndex = 0;
            this.postTabPage.Text = "Visa poster";
            this.postTabPage.UseVisualStyleBackColor = true;
            // 
            // separatorGroupBox
            // 
            this.separatorGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.separatorGroupBox.Controls.Add(this.label2);
            this.separatorGroupBox.Controls.Add(this.separateTextBox);
            this.separatorGroupBox.Controls.Add(this.separateCheckBox);
            this.separatorGroupBox.Location = new System.Drawing.Point(630, 3);
            this.separatorGroupBox.Name = "separatorGroupBox";
            this.separatorGroupBox.Size = new System.Drawing.Size(227, 29);
            this.separatorGroupBox.TabIndex = 12;
            this.separatorGroupBox.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(81, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Tecken (blank = |):";
            // 
            // separateTextBox
            // 
            this.separateTextBox.Enabled = false;
            this.separateTextBox.Location = new System.Drawing.Point(179, 9);
            this.separateTextBox.Name = "separateTextBox";
            this.separateTextBox.Size = new System.Drawing.Size(42, 20);
            this.separateTextBox.TabIndex = 14;
            // 
            // separateCheckBox
            // 
            this.separateCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.separateCheckBox.AutoSize = true;
            this.separateCheckBox.Location = new System.Drawing.Point(6, 10);
            this.separateCheckBox.Name = "separateCheckBox";
            this.separateCheckBox.Size = new System.Drawing.Size(69, 17);
            this.separateCheckBox.TabIndex = 13;
            this.separateCheckBox.Text = "Separera";
            this.separateCheckBox.UseVisualStyleBackColor = true;
            this.separateCheckBox.CheckedChanged += new System.EventHandler(this.separateCheckBox_CheckedChanged);
            // 
            // choiceGroupBox
            // 
            this.choiceGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.choiceGroupBox.Controls.Add(this.label3);
            this.choiceGroupBox.Controls.Add(this.chooseLineTextBox);
            this.choiceGroupBox.Controls.Add(this.chooseRowRadioButton);
            this.choiceGroupBox.Controls.Add(this.randomRadioButton);
            this.choiceGroupBox.Controls.Add(this.endCheckBox);
            this.choiceGroupBox.Controls.Add(this.middleCheckBox);
            this.choiceGroupBox.Controls.Add(this.beginningCheckBox);
            this.choiceGroupBox.Controls.Add(this.choiceRadioButton);
            this.choiceGroupBox.Location = new System.Drawing.Point(125, 3);
            this.choiceGroupBox.Name = "choiceGroupBox";
            this.choiceGroupBox.Size = new System.Drawing.Size(499, 29);
            this.choiceGroupBox.TabIndex = 11;
            this.choiceGroupBox.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(25, 11);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(44, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Ordning";
            // 
            // chooseLineTextBox
            // 
            this.chooseLineTextBox.Enabled = false;
            this.chooseLineTextBox.Location = new System.Drawing.Point(440, 9);
            this.chooseLineTextBox.Name = "chooseLineTextBox";
            this.chooseLineTextBox.Size = new System.Drawing.Size(45, 20);
            this.chooseLineTextBox.TabIndex = 12;
            // 
            // chooseRowRadioButton
            // 
            this.chooseRowRadioButton.AutoSize = true;
            this.chooseRowRadioButton.Location = new System.Drawing.Point(348, 11);
            this.chooseRowRadioButton.Name = "chooseRowRadioButton";
            this.chooseRowRadioButton.Size = new System.Drawing.Size(95, 17);
            this.chooseRowRadioButton.TabIndex = 11;
            this.chooseRowRadioButton.Text = "Starta från rad:";
            this.chooseRowRadioButton.UseVisualStyleBackColor = true;
            this.chooseRowRadioButton.CheckedChanged += new System.EventHandler(this.chooseRowRadioButton_CheckedChanged);
            // 
            // randomRadioButton
            // 
            this.randomRadioButton.AutoSize = true;
            this.randomRadioButton.Location = new System.Drawing.Point(267, 11);
            this.randomRadioButton.Name = "randomRadioButton";
            this.randomRadioButton.Size = new System.Drawing.Size(60, 17);
            this.randomRadioButton.TabIndex = 10;
            this.randomRadioButton.Text = "Slumpa";
            this.randomRadioButton.UseVisualStyleBackColor = true;
            // 
            // endCheckBox
            // 
            this.endCheckBox.AutoSize = true;
            this.endCheckBox.Location = new System.Drawing.Point(199, 11);
            this.endCheckBox.Name = "endCheckBox";
            this.endCheckBox.Size = new System.Drawing.Size(53, 17);
            this.endCheckBox.TabIndex = 9;
            this.endCheckBox.Text = "Slutet";
            this.endCheckBox.UseVisualStyleBackColor = true;
            // 
            // middleCheckBox
            // 
            this.middleCheckBox.AutoSize = true;
            this.middleCheckBox.Location = new System.Drawing.Point(138, 11);
            this.middleCheckBox.Name = "middleCheckBox";
            this.middleCheckBox.Size = new System.Drawing.Size(55, 17);
            this.middleCheckBox.TabIndex = 8;
            this.middleCheckBox.Text = "Mitten";
            this.middleCheckBox.UseVisualStyleBackColor = true;
            // 
            // beginningCheckBox
            // 
            this.beginningCheckBox.AutoSize = true;
            this.beginningCheckBox.Checked = true;
            this.beginningCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.beginningCheckBox.Location = new System.Drawing.Point(76, 11);
            this.beginningCheckBox.Name = "beginningCheckBox";
            this.beginningCheckBox.Size = new System.Drawing.Size(56, 17);
            this.beginningCheckBox.TabIndex = 7;
            this.beginningCheckBox.Text = "Början";
            this.beginningCheckBox.UseVisualStyleBackColor = true;
            // 
            // choiceRadioButton
            // 
            this.choiceRadioButton.AutoSize = true;
            this.choiceRadioButton.Checked = true;
            this.choiceRadioButton.Location = new System.Drawing.Point(10, 11);
            this.choiceRadioButton.Name = "choiceRadioButton";
            this.choiceRadioButton.Size = new System.Drawing.Size(14, 13);
            this.choiceRadioButton.TabIndex = 6;
            this.choiceRadioButton.TabStop = true;
            this.choiceRadioButton.UseVisualStyleBackColor = true;
            this.choiceRadioButton.CheckedChanged += new System.EventHandler(this.choiceRadioButton_CheckedChanged);
            // 
            // showPostsButton
            // 
            this.showPostsButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.showPostsButton.Location = new System.Drawing.Point(863, 8);
            this.showPostsButton.Name = "showPostsButton";
            this.showPostsButton.Size = new System.Drawing.Size(75, 23);
            this.showPostsButton.TabIndex = 15;
            this.showPostsButton.Text = "Visa";
            this.showPostsButton.UseVisualStyleBackColor = true;
            this.showPostsButton.Click += new System.EventHandler(this.showPostsButton_Click);
            // 
            // antalLabel
            // 
            this.antalLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.antalLabel.AutoSize = true;
            this.antalLabel.Location = new System.Drawing.Point(12, 14);
            this.antalLabel.Name = "antalLabel";
            this.antalLabel.Size = new System.Drawing.Size(69, 13);
            this.antalLabel.TabIndex = 2;
            this.antalLabel.Text = "antal (1-200):";
            // 
            // nrOfPostsTextBox
            // 
            this.nrOfPostsTextBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.nrOfPostsTextBox.Location = new System.Drawing.Point(82, 11);
            this.nrOfPostsTextBox.Name = "nrOfPostsTextBox";
            this.nrOfPostsTextBox.Size = new System.Drawing.Size(27, 20);
            this.nrOfPostsTextBox.TabIndex = 5;
            this.nrOfPostsTextBox.Text = "100";
            // 
            // presentTabControl
            // 
            this.presentTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.presentTabControl.Controls.Add(this.postTabPage);
            this.presentTabControl.Controls.Add(this.maxMinTabPage);
            this.presentTabControl.Location = new System.Drawing.Point(15, 38);
            this.presentTabControl.Name = "presentTabControl";
            this.presentTabControl.SelectedIndex = 0;
            this.presentTabControl.Size = new System.Drawing.Size(955, 64);
            this.presentTabControl.TabIndex = 6;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(987, 430);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.resultGroupBox);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.presentTabControl);
            this.Controls.Add(this.pbButton);
            this.Controls.Add(this.pbTextBox);
            this.Controls.Add(this.pbLabel);
            this.Controls.Add(this.fileButton);
            this.Controls.Add(this.fileTextBox);
            this.Controls.Add(this.fileLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Presentation 1.0";
            this.resultGroupBox.ResumeLayout(false);
            this.maxMinTabPage.ResumeLayout(false);
            this.maxMinTabPage.PerformLayout();
            this.lengthGroupBox.ResumeLayout(false);
            this.lengthGroupBox.PerformLayout();
            this.postTabPage.ResumeLayout(false);
            this.postTabPage.PerformLayout();
            this.separatorGroupBox.ResumeLayout(false);
            this.separatorGroupBox.PerformLayout();
            this.choiceGroupBox.ResumeLayout(false);
            this.choiceGroupBox.PerformLayout();
            this.presentTabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label fileLabel;
        private System.Windows.Forms.TextBox fileTextBox;
        private System.Windows.Forms.Button fileButton;
        private System.Windows.Forms.Label pbLabel;
        private System.Windows.Forms.TextBox pbTextBox;
        private System.Windows.Forms.Button pbButton;
        private System.Windows.Forms.Button exitButton;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.GroupBox resultGroupBox;
        private System.Windows.Forms.RichTextBox resultTextBox;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.TabPage maxMinTabPage;
        private System.Windows.Forms.GroupBox lengthGroupBox;
        private System.Windows.Forms.TextBox nrToShowTextBox;
        private System.Windows.Forms.CheckBox nrToShowCheckBox;
        private System.Windows.Forms.RadioButton fieldRadioButton;
        private System.Windows.Forms.RadioButton postRadioButton;
        private System.Windows.Forms.Label fieldNameLabel;
        private System.Windows.Forms.TextBox fieldNameTextBox;
        private System.Windows.Forms.Button maxMinButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage postTabPage;
        private System.Windows.Forms.GroupBox separatorGroupBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox separateTextBox;
        private System.Windows.Forms.CheckBox separateCheckBox;
        private System.Windows.Forms.GroupBox choiceGroupBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox chooseLineTextBox;
        private System.Windows.Forms.RadioButton chooseRowRadioButton;
        private System.Windows.Forms.RadioButton randomRadioButton;
        private System.Windows.Forms.CheckBox endCheckBox;
        private System.Windows.Forms.CheckBox middleCheckBox;
        private System.Windows.Forms.CheckBox beginningCheckBox;
        private System.Windows.Forms.RadioButton choiceRadioButton;
        private System.Windows.Forms.Button showPostsButton;
        private System.Windows.Forms.Label antalLabel;
        private System.Windows.Forms.TextBox nrOfPostsTextBox;
        private System.Windows.Forms.TabControl presentTabControl;
    }
}
