using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;


namespace Soldatec.Windows.Applications.Kontrollverktyg.Presentation
{
    public partial class MainForm : Form
    {
        private CheckUserInfo checkUserInfo; // Objekt för klassen
        private FileHandler fileHandler;     // Objekt för klassen
        private ExcelFileHandler excelFileHandler = new ExcelFileHandler(); // Objekt för klassen

        /// <summary>
        /// Shared between the show buttons and Save. It is cleared on every run, so Save writes
        /// only the latest result.
        /// </summary>
        private List<string> resultList = new List<string>();               // Listan för resultat

        private enum CheckBoxChoice
        {
            beginMiddleEnd,
            random,
            beginFromLine
        }

        /// <summary>
        /// Used as int codes telling CallExcelMethods whether to load all field lengths or one
        /// field's position.
        /// </summary>
        private enum PostOrField
        {
            post,
            field
        }


        public MainForm()
        {
            InitializeComponent();
            checkUserInfo = new CheckUserInfo();
            fileHandler = new FileHandler();
        }

        // Tar hand om val mellan post- resp fältalternativ för längd
        private void fieldRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // CheckFieldRadio decides whether the field name box is usable.
            checkUserInfo.CheckFieldRadio(fieldRadioButton, fieldNameTextBox);
        }

        // Hantering av önskad datafil
        private void fileButton_Click(object sender, EventArgs e)
        {
            //Hantering av datafil som ska öppnas, placeras på rätt plast i sökvägen i textbox
            OpenFileDialog openFileDialog = new OpenFileDialog();

            if (openFileDialog.ShowDialog() == DialogResult.OK)   // Visar upp filsökningen och returnerar ett DialogResult
            {
                fileTextBox.Text = openFileDialog.FileName;     // Om DialogResult är ok tar dom den valda filen som TexBox - input
                                                                // och skriver ut i textboxen.
            }
        }

        // Hantering av önskad postbeskrivning
        private void pbButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Only .xls descriptions are listed.
            openFileDialog.Filter = "xls files (*.xls)|*.xls";      // filfilter för visning av filer(.xls)

            if (openFileDialog.ShowDialog() == DialogResult.OK)     // Visar upp filsökningen och returnerar ett DialogResult
            {
                pbTextBox.Text = openFileDialog.FileName;           // Om DialogResult är ok tar dom den valda filen som TexBox - input
                                                                    // och skriver ut i textboxen.
            }
        }

        // Aktiverar/inaktiverar vilket val man har valt
        private void choiceRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The begin, middle and end boxes only matter in the begin/middle/end mode, so they
            // are locked in the other modes.
            if (choiceRadioButton.Checked)
            {
                beginningCheckBox.Enabled = true;
                middleCheckBox.Enabled = true;
                endCheckBox.Enabled = true;
            }
            else
            {
                beginningCheckBox.Enabled = false;
                middleCheckBox.Enabled = false;
                endCheckBox.Enabled = false;
            }
        }

        // Kontroll av textbox för val av start
        private void chooseRowRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (chooseRowRadioButton.Checked)
            {
                chooseLineTextBox.Enabled = true;
            }
            else
            {
                chooseLineTextBox.Enabled = false;
            }
        }

        // Aktiverar/inaktiverar utskriftstekn vid separering
        private void separateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (separateCheckBox.Checked)
            {
                separateTextBox.Enabled = true;
            }
            else
            {
                // Cleared on uncheck, so a leftover separator is not used the next time separation
                // is turned on.
                separateTextBox.Text = "";
                separateTextBox.Enabled = false;
            }
        }

        // Aktiverar/inaktiverar val av antal utskrivna rader för längd
        private void nrToShowCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Toggles on the text box's own state rather than the check box. The two stay in step
            // because both start disabled and unchecked.
            if (!nrToShowTextBox.Enabled)
            {
                nrToShowTextBox.Enabled = true;
            }
            else
            {
                nrToShowTextBox.Enabled = false;
                // Cleared when disabled, so an old count is not passed on to the length check.
                nrToShowTextBox.Text = "";
            }
        }

        // Hantering av postvisningar, anropar alla metoder för kontroller och anrop
        private void showPostsButton_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> metaDatalist = new Dictionary<string, string>();
            List<int> lineToStartList = new List<int>();
            List<int> posterBeginFieldBeginList = new List<int>();
            string processingFileName = "";
            string directoryFileName = "";
            string errorMessage = "";
            string separator = "";
            // Counted from 0 by FileMetaData.
            int linesInFile = 0;
            int postLength = 0;
            int linesToShow = 0;
            int postBeginOrFieldBegin = 0;
            int fieldLength = 0;

            ClearResultBox();

            // errorMessage is passed by value. CallCheckMethods prints its own errors, so the
            // local here stays empty.
            if (!CallCheckMethods(ref directoryFileName, ref processingFileName, errorMessage, ref metaDatalist, ref linesInFile,
                ref postLength))
            {   // Anrop till metoderna som hanterar indatakontroller och läsning av metadata
                return;
            }

            // The record description is checked before any line counts, so no data file is read
            // when it is missing.
            if (separateCheckBox.Checked)
            {
                if (pbTextBox.Text == "")
                {
                    PrintErrorMessage("Det behövs en postbeskrivning för att separera fälten!");
                    return;
                }

                // The enum is passed as an int, and CallExcelMethods compares it against the same
                // cast.
                if (!CallExcelMethods(ref processingFileName, errorMessage, ref posterBeginFieldBeginList, postLength,
                    (int)PostOrField.post, ref postBeginOrFieldBegin, ref fieldLength))
                {   // Anrop till excelmetoder i klassen ExcelFIleHanndler
                    return;
                }
            }

            // CheckNrOfLines gets resultTextBox and reports its own errors there.
            if (checkUserInfo.CheckNrOfLines(nrOfPostsTextBox.Text, ref linesToShow, resultTextBox))
            {   // Kontrollmetod för antal rader som ska visas, anrop till nästa metod vid godkänt
                if (!CheckCheckBoxes(linesInFile, ref linesToShow, lineToStartList, metaDatalist, ref errorMessage))
                {
                    PrintErrorMessage(errorMessage);
                    return;
                }

                if (separateCheckBox.Checked)
                {
                    // IsSeparated turns the box text into the separator; the label says a blank
                    // box means |.
                    if (checkUserInfo.IsSeparated(separateTextBox.Text, ref separator, ref errorMessage))
                    {   // Kontroll om användaren valt att separera och anropar klassen FileHandler ->
                        // ReadFile vid godkänt    
                        fileHandler.ReadFile(metaDatalist, lineToStartList, ref resultList, linesToShow, linesInFile,
                            postLength, fileTextBox.Text, separator, posterBeginFieldBeginList, true);
                    }
                    else
                    {
                        PrintErrorMessage(errorMessage);
                        return;
                    }
                }
                else
                {
                    fileHandler.ReadFile(metaDatalist, lineToStartList, ref resultList, linesToShow, linesInFile,
                        postLength, fileTextBox.Text, separator, posterBeginFieldBeginList, false);
                }

                // Appends to the box that ClearResultBox emptied at the start of the click.
                PrintResult(resultList);   
            }
        }

        // Tar vand om kontrollen av antal som ska skrivas ut för längd, anropar Filehandler för postlänge och
        // ReadLengthFile 
        private void maxMinButton_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> metaDatalist = new Dictionary<string, string>();
            List<int> posterBeginFieldBeginList = new List<int>();
            string directoryFileName = "";
            string processingFileName = "";
            string errorMessage = "";
            // Counted from 0 by FileMetaData.
            int linesInFile = 0;
            int postLength = 0;
            int fieldStart = 0;
            int fieldLength = 0;

            ClearResultBox();
            // Length results are shown in Arial, while the box's designer font is Courier New.
            resultTextBox.SelectionFont = new Font("Arial", 10);

            if (!CallCheckMethods(ref directoryFileName, ref processingFileName, errorMessage, ref metaDatalist,
                ref linesInFile, ref postLength))
            {   // Anrop till metoderna som hanterar indatakontroller och läsning av metadata
                return;
            }

            // Kontroll av anvädarens gjorda val resp val av fältnamn och antalet som ska visas
            if (!checkUserInfo.CheckMinMaxBoxes(postRadioButton.Checked, nrToShowCheckBox.Checked, fieldRadioButton.Checked,
                fieldNameTextBox.Text, ref errorMessage, nrToShowTextBox.Text, linesInFile))
            {
                PrintErrorMessage(errorMessage);
                return;
            }

            if (fieldRadioButton.Checked) // Kontroll ifall användaren valt fältmax/min
            {
                if (!CallExcelMethods(ref processingFileName, errorMessage, ref posterBeginFieldBeginList, postLength, (int)PostOrField.field,
                    ref fieldStart, ref fieldLength))
                {
                    // FindFileName fills the list before a later step fails. The numbers are
                    // appended below the error that PrintErrorMessage set, so the user sees every
                    // post where the field occurs.
                    foreach (int line in posterBeginFieldBeginList) // Här kollar loopen ifall fältet söks i flera poster
                    {
                        resultTextBox.Text += line.ToString() + "\n";
                    }
                    return;
                }

                // Dictionary.Add throws on a duplicate key. The keys are unique here because the
                // dictionary is new on each click.
                metaDatalist.Add("Fältnamn: ", fieldNameTextBox.Text);
                // A blank entry that separates the field name from the other metadata in the
                // output.
                metaDatalist.Add(" ", " ");
                // Anrop till fileHandler för längd med extra data
                fileHandler.ReadLengthFile(metaDatalist, directoryFileName, postRadioButton.Checked, ref resultList, nrToShowTextBox.Text, fieldStart, fieldLength);
            }
            else
            {   // Anrop till fileHandler för längd
                fileHandler.ReadLengthFile(metaDatalist, directoryFileName, postRadioButton.Checked, ref resultList, nrToShowTextBox.Text);
            }

            PrintResult(resultList);    // Utskrift av resultat via metod     
        }

        // Metod för anrop till kontrollen av datafilen och läsning av dess metadata, returnerar false om något är fel
        private bool CallCheckMethods(ref string directoryFileName, ref string fileName, string errorMessage,
            ref Dictionary<string, string> metaDatalist, ref int linesInFile, ref int postLength)
        {
            if (!checkUserInfo.FileIsValid(ref directoryFileName, ref fileName, ref errorMessage, fileTextBox.Text))
            {   // Anrop till kontrollmetoden för datafilen, fortsätter inte om metoden returnerar false
                PrintErrorMessage(errorMessage);
                return false;
            }

            if (!fileHandler.FileMetaData(ref linesInFile, ref metaDatalist, ref postLength, fileTextBox.Text, ref errorMessage))
            {   // Anrop för att läsa antal rader, postlängd och övrig metadata för datafilen
                PrintErrorMessage(errorMessage);
                return false;
            }
            return true;
        }

        // Metod för anrop till Excelmetoder, returnerar false om något är fel
        private bool CallExcelMethods(ref string fileName, string errorMessage, ref List<int> posBeginOrFieldBeginList, int postLength,
            int postOrField, ref int posOrFieldBegin, ref int fieldLength)
        {
            // The Excel steps must run in this order. Each one needs the sheets, table or
            // positions produced by the one before.
            DataTable dataTable = new DataTable();
            string[] sheets = null;
            // Filled by MetaFileIsValid but never read here.
            string directoryFileName = ""; // Variabel som inte har någon användning i detta fall men som krävs då metoden anropas

            //Skicka (metod)-anrop iorf fil- och läsningsmetoder
            if (!checkUserInfo.MetaFileIsValid(ref directoryFileName, ref errorMessage, pbTextBox.Text))
            {   // Anrop till kontollmetoden för pb, anropar inte om metoden returnerar false
                PrintErrorMessage(errorMessage);
                return false;
            }

            if (!excelFileHandler.ReadExcelFile(pbTextBox.Text, ref errorMessage, ref sheets))
            {   // Anrop till metoden i klassen ExcelFileHandler för att öppna workbooken, anropar inte om metoden returnerar false
                PrintErrorMessage(errorMessage);
                return false;
            }

            if (!excelFileHandler.GetSheet(sheets, ref dataTable, ref errorMessage))
            {   // Anrop om metoden ovan returnerar true, méd skicka med data om excelark från den
                PrintErrorMessage(errorMessage);
                return false;
            }

            // Locates this data file's record in the description and fills the position list that
            // the next step uses.
            if (!excelFileHandler.FindFileName(dataTable, fileName, ref errorMessage, ref posBeginOrFieldBeginList, postLength))
            {   // Anrop om metoden ovan returnerar true, med skicka med data om excelark från den
                PrintErrorMessage(errorMessage);
                return false;
            }

            if (postOrField == (int)PostOrField.post)  // Ifall det valts post i separeringsmetoden
            {
                // File and field names are passed in upper case before they are looked up in the
                // sheet.
                if (!excelFileHandler.FindFieldLengths(dataTable, fileName.ToUpper(), ref errorMessage, ref posBeginOrFieldBeginList,
                    postLength))
                {   // Anrop för att försöka läsa längderna, skickar med variabler som ändrar deras värden
                    PrintErrorMessage(errorMessage);
                    return false;
                }
            }
            else if (postOrField == (int)PostOrField.field)
            {
                // On success, posOrFieldBegin and fieldLength hold the field's place within the
                // record.
                if (!excelFileHandler.FindFieldStartAndEnd(dataTable, fileName.ToUpper(), ref errorMessage, postLength,
                    fieldNameTextBox.Text.ToUpper(), ref posOrFieldBegin, ref fieldLength))
                {   // Anrop för att försöka läsa värdet på fältet, skickar med variabler som ändrar deras värden
                    PrintErrorMessage(errorMessage);
                    return false;
                }
            }
            return true;
        }

        // Metod som kollar metodval som användaren gjort
        private bool CheckCheckBoxes(int linesInFile, ref int linesToShow, List<int> lineToStartList,
                                    Dictionary<string, string> metaDatalist, ref string errorMessage)
        {
            List<int> beginMiddleEndStartList = new List<int>();
            int lastLineToShow = 0;
            int lineChoosed = 0;

            ClearResultBox();   // Rensar utskriftsfönstret för resultat   

            if (checkUserInfo.ValidLines(linesInFile, ref linesToShow, resultTextBox, ref errorMessage))
            {   // Kontrollerar botten-start och ändrar antalet om det kommer utanför slutet ifall inte False returneras
                // Writes back the count that ValidLines may have adjusted, so the box shows the
                // number actually used.
                nrOfPostsTextBox.Text = linesToShow.ToString();
                // Last line a block can start on and still fit in the file. For example, 1000
                // lines with 100 to show gives 901.
                lastLineToShow = linesInFile - linesToShow + 1;

                if (choiceRadioButton.Checked)// Kontrollmetod som kollar ifall användaren valt början/mitten/slutet
                {
                    if (!SetBeginBoxes(ref beginMiddleEndStartList, linesInFile, linesToShow, ref errorMessage))
                    {
                        return false;
                    }

                    // Stops at the first start that fails, and its error message is returned to
                    // the caller.
                    foreach (int lineStart in beginMiddleEndStartList)// söker först ut vått startvärde(s) i filen
                    {   // Och skickar vidare till en kontroll av strartvärdena och sparar dessa i en lista
                        if (!checkUserInfo.LineStartIsCorrect(ref lineToStartList, lineStart, lastLineToShow, ref errorMessage))
                        {
                            return false;
                        }
                    }
                }
                else if (randomRadioButton.Checked)// Om användaren valt slumpa
                {
                    // Picks the start lines itself within 1 to lastLineToShow, so no
                    // LineStartIsCorrect check follows.
                    checkUserInfo.RandomLine(lastLineToShow, ref lineToStartList);
                }
                else if (chooseRowRadioButton.Checked) // Om användaren valt vald startrad
                {
                    // Short-circuits: the range check only runs once the typed line has been
                    // parsed.
                    if (!checkUserInfo.LineChoosed(ref lineChoosed, chooseLineTextBox.Text, ref errorMessage) ||
                       !checkUserInfo.LineStartIsCorrect(ref lineToStartList, lineChoosed, lastLineToShow, ref errorMessage))
                    {
                        return false;
                    }
                }
                else
                {
                    // Reached when none of the three display modes is selected.
                    errorMessage = "Du måste välja ett visningsalternativ";
                    return false;
                }
            }
            else
            {
                return false;
            }
            
            return true;
        }

        // Metod som tar hand om kontrollen för val av botten/mitt/slut
        private bool SetBeginBoxes(ref List<int> beginMiddleEndStartList, int nrOfLinesInFile, int linesToShow, ref string errorMessage)
        {
            // Starts are added in the order begin, middle, end, and lineToStartList keeps that
            // order.
            if (beginningCheckBox.Checked)
            {
                beginMiddleEndStartList.Add(1);
            }
            if (middleCheckBox.Checked)
            {
                // Integer division, so 1001 lines give a start of 500. Like the other starts, it
                // is checked against lastLineToShow by LineStartIsCorrect.
                beginMiddleEndStartList.Add(nrOfLinesInFile/2);
            }
            if (endCheckBox.Checked)
            {
                // Same formula as lastLineToShow, so the end block always finishes on the last
                // line.
                beginMiddleEndStartList.Add(nrOfLinesInFile - linesToShow + 1);
            }
            else if (!beginningCheckBox.Checked && !middleCheckBox.Checked && !endCheckBox.Checked)
            {
                errorMessage = "Du måste kryssa i minst en av följande val: Början/Mitten/Slutet!";
                return false;
            }
            return true;
        }

        // Metod som skriver ut resultatet i utskriftsfönstret
        private void PrintResult(List<string> resultList)
        {
            foreach (string resultLine in resultList)
            {
                resultTextBox.Text += resultLine + "\n";
            }
        }

        // Metod som sköter utskrift av fel i utskriftsfönstret
        private void PrintErrorMessage(string message)
        {
            // Replaces the whole box content rather than appending.
            resultTextBox.Text = message;
        }

        // Metod som rensar utskriftsfönstret och resultlistan
        private void ClearResultBox()
        {
            // The box and the list are cleared together so that the screen and the saved data
            // match.
            resultTextBox.Clear();
            resultList.Clear();
        }

        // Event som sköter sparningen av utskriften till fil
        private void saveButton_Click(object sender, EventArgs e)
        {
            // Saves resultList rather than the text box, so error messages and help text are never
            // saved.
            fileHandler.SaveToFile(saveFileDialog, resultList);
        }

        // Event som avslutar programmet
        private void exitButton_Click(object sender, EventArgs e)
        {
            // stänger av programmet och programfönstret.
            this.Close();
        }

        // Event som hämtar och visar hjälpen
        private void helpButton_Click(object sender, EventArgs e)
        {
            Help help = new Help();
            // Lägger till hjälptexten i utskriftsfönstret
            resultTextBox.Text = Convert.ToString(help.HelpText());
        }
    }
}
