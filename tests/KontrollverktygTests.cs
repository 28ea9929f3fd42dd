/*
 * Drives the Kontrollverktyg window, MainForm, without user input. Reflection reaches its private
 * controls by field name, calls its private click handlers directly, and reads the answer from
 * resultTextBox, which holds either the output or an error message. Each test opens a real form,
 * sets text boxes and check boxes, clicks, and asserts on the text. The save test also answers a
 * modal dialog from a timer. Data comes from Data/Kontrollverktyg: kunder.txt (12 fixed records of
 * 40 characters), varlen.txt and the record description postbeskrivning.xls.
 */
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Soldatec.Windows.Applications.Kontrollverktyg.Presentation;
using Xunit;

namespace Kontroll.Tests
{
    /// <summary>
    /// Every test here creates real windows, and one searches Application.OpenForms. Running them
    /// in parallel would let tests see each other's forms, so the collection is run serially.
    /// </summary>
    [CollectionDefinition("Kontrollverktyg", DisableParallelization = true)]
    public class KontrollverktygCollection { }

    /// <summary>
    /// The jobs of the Kontrollverktyg window (023), run through MainForm's own click handlers on
    /// the files in Data/Kontrollverktyg.
    /// </summary>
    [Collection("Kontrollverktyg")]
    public class KontrollverktygTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Kontrollverktyg", name);
        }

        private static T Get<T>(MainForm form, string field)
        {
            // A misspelled field name makes GetField return null, and the call then fails with an
            // exception.
            return (T)typeof(MainForm).GetField(field, Private).GetValue(form);
        }

        private static void Set(MainForm form, string textBox, string text)
        {
            Get<TextBox>(form, textBox).Text = text;
        }

        private static void Check(MainForm form, string button)
        {
            ButtonBase b = Get<ButtonBase>(form, button);
            // Any other control type fails the cast. WinForms clears the other radio buttons in
            // the same group when one is checked.
            if (b is CheckBox c) c.Checked = true; else ((RadioButton)b).Checked = true;
        }

        private static string Click(MainForm form, string handler)
        {
            // The handler runs synchronously with a null sender. The result box is read
            // afterwards, so it holds this click's output or error message.
            typeof(MainForm).GetMethod(handler, Private).Invoke(form, new object[] { null, EventArgs.Empty });
            return Get<RichTextBox>(form, "resultTextBox").Text;
        }

        private static MainForm Open(string dataFile)
        {
            MainForm form = new MainForm();
            // The form is shown so its controls are created as in normal use. The file box is
            // filled before any click.
            form.Show();
            Set(form, "fileTextBox", Data(dataFile));
            return form;
        }

        [Fact]
        public void ShowPostsGivesBeginningMiddleAndEndBlocks()
        {
            using (MainForm form = Open("kunder.txt"))
            {
                Set(form, "nrOfPostsTextBox", "3");
                Check(form, "middleCheckBox");
                Check(form, "endCheckBox");
                string result = Click(form, "showPostsButton_Click");

                // 504 bytes is 12 records of 40 characters plus CR LF each. The header is followed
                // by a blank line.
                Assert.StartsWith("Filnamn: kunder.txt\nFilstorlek: 504 bytes\nPostlängd: 40\nAntal rader: 12\n\n", result);
                // A ruler of column digits comes before the records, and each record is followed
                // by " Rad: " and its 1-based row number.
                Assert.Contains("1234567890123456789012345678901234567890\n1900000001Bo Ek               Lund       Rad: 1\n", result);
                Assert.Contains("1900000006Anna-Karin LindströmYstad      Rad: 6\n", result);
                Assert.Contains("1900000012Ulla Nyström        Sundsvall  Rad: 12\n", result);
                // Beginning, middle and end each show 3 records, giving 9 in total. Row 6 comes
                // from the middle block.
                Assert.Equal(9, result.Split('\n').Count(l => l.Contains(" Rad: ")));

                // A count over the line count shows the whole file and is written back.
                Get<CheckBox>(form, "middleCheckBox").Checked = false;
                Get<CheckBox>(form, "endCheckBox").Checked = false;
                // 200 is more than the 12 rows, so the whole file is shown and the count box is
                // set to 12.
                Set(form, "nrOfPostsTextBox", "200");
                Assert.Equal(12, Click(form, "showPostsButton_Click").Split('\n').Count(l => l.Contains(" Rad: ")));
                Assert.Equal("12", Get<TextBox>(form, "nrOfPostsTextBox").Text);

                // A file of one line (with its line end) is shown like any other.
                Set(form, "fileTextBox", Data("enrad.txt"));
                // enrad.txt is 11 characters plus CR LF, 13 bytes. The ruler is as wide as the
                // record.
                Assert.StartsWith("Filnamn: enrad.txt\nFilstorlek: 13 bytes\nPostlängd: 11\nAntal rader: 1\n\n12345678901\nbara en rad Rad: 1\n",
                    Click(form, "showPostsButton_Click"));
            }
        }

        [Fact]
        public void ShowPostsFromLineSeparatesFieldsByTheRecordDescription()
        {
            using (MainForm form = Open("kunder.txt"))
            {
                Set(form, "pbTextBox", Data("postbeskrivning.xls"));
                Set(form, "nrOfPostsTextBox", "2");
                Check(form, "chooseRowRadioButton");
                Set(form, "chooseLineTextBox", "2");
                Check(form, "separateCheckBox");
                string result = Click(form, "showPostsButton_Click");

                // Starting at row 2, two records are shown with '|' between the fields of the
                // record description (10, 20 and 10 wide). The ruler has a space at each field
                // border and is repeated below the records. The dashed line is 42 characters: 40
                // plus the 2 separators.
                Assert.Contains("1234567890 12345678901234567890 1234567890\n"
                    + "1900000002|Carl-Johan Lindqvist|Malmö      Rad: 2\n"
                    + "1900000003|Åsa Öberg           |Umeå       Rad: 3\n"
                    + "1234567890 12345678901234567890 1234567890\n"
                    + new string('-', 42) + "\n", result);

                // A character in the separator box replaces the default '|'.
                Set(form, "separateTextBox", ";");
                Assert.Contains("1900000002;Carl-Johan Lindqvist;Malmö      Rad: 2\n", Click(form, "showPostsButton_Click"));
            }
        }

        [Fact]
        public void ShowPostsRandomGivesOneBlockOfConsecutiveLines()
        {
            using (MainForm form = Open("kunder.txt"))
            {
                Set(form, "nrOfPostsTextBox", "4");
                Check(form, "randomRadioButton");
                string[] lines = Click(form, "showPostsButton_Click").Split('\n').Where(l => l.Contains(" Rad: ")).ToArray();

                Assert.Equal(4, lines.Length);
                // The row number is the text after the last space of the line.
                int first = int.Parse(lines[0].Substring(lines[0].LastIndexOf(' ') + 1));
                // With 12 rows and 4 consecutive lines, the first line can only be rows 1 to 9.
                // The last line must be first + 3.
                Assert.InRange(first, 1, 9);
                Assert.EndsWith(" Rad: " + (first + 3), lines[3]);
            }
        }

        [Fact]
        public void RecordLengthsGiveLongestAndShortest()
        {
            using (MainForm form = Open("varlen.txt"))
            {
                Check(form, "postRadioButton");
                string result = Click(form, "maxMinButton_Click");
                // varlen.txt has 3 rows of 45 characters, the first on row 3, and 2 rows of 3
                // characters, the first on row 4. Without a count, only that first row is shown.
                Assert.Contains("Maxpostlängden är 45 tecken. 3 rader har den postlängden, nedan visas rad 3\n" + new string('x', 45) + "\n", result);
                Assert.Contains("Minpostlängden är 3 tecken. 2 rader har den postlängden, nedan visas rad 4\nabc\n", result);

                Check(form, "nrToShowCheckBox");
                Set(form, "nrToShowTextBox", "2");
                result = Click(form, "maxMinButton_Click");
                // With a count of 2, the first two matching rows are listed with row numbers: rows
                // 3 and 6 for the longest, rows 4 and 7 for the shortest.
                Assert.Contains("Maxpostlängden är 45 tecken. 3 rader har den postlängden, nedan visas de första 2 raderna\n", result);
                Assert.Contains(new string('y', 45) + " Rad: 6\n", result);
                Assert.Contains("Minpostlängden är 3 tecken. 2 rader har den postlängden, nedan visas de första 2 raderna\n", result);
                Assert.Contains("abc Rad: 4\nabc Rad: 7\n", result);
            }
        }

        [Fact]
        public void FieldLengthsGiveLongestAndShortestValueOfTheNamedField()
        {
            using (MainForm form = Open("kunder.txt"))
            {
                Set(form, "pbTextBox", Data("postbeskrivning.xls"));
                Check(form, "fieldRadioButton");
                Set(form, "fieldNameTextBox", "namn");
                string result = Click(form, "maxMinButton_Click");

                Assert.Contains("Fältnamn: namn\n", result);
                Assert.Contains("Maxfältlängden är 20 tecken. 3 rader har den fältlängden, nedan visas rad 2\nCarl-Johan Lindqvist\n", result);
                // Field values are measured without their trailing padding: "Bo Ek" counts as 5 in
                // the 20-wide namn field.
                Assert.Contains("Minfältlängden är 5 tecken. 2 rader har den fältlängden, nedan visas rad 1\nBo Ek", result);

                // Field names match regardless of case, since both "namn" and "ORT" are found.
                Set(form, "fieldNameTextBox", "ORT");
                Check(form, "nrToShowCheckBox");
                Set(form, "nrToShowTextBox", "1");
                result = Click(form, "maxMinButton_Click");
                // When a single row has the length, the message uses the singular form, and the
                // padded field value is shown with its row number.
                Assert.Contains("Maxfältlängden är 9 tecken. 1 rad har den fältlängden, den visas nedan:\nSundsvall  Rad: 12\n", result);
                Assert.Contains("Minfältlängden är 4 tecken. 2 rader har den fältlängden, nedan visas de första 1 raderna\nLund       Rad: 1\n", result);
            }
        }

        [Fact]
        public void RecordsShorterThanTheRecordLengthAreShownAndMeasured()
        {
            // Generated files go into a temporary folder, which is deleted at the end of the test.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "kontrollverktyg_" + Guid.NewGuid().ToString("N"))).FullName;
            string lang = Path.Combine(dir, "lang.txt");
            // lang.txt has two 1200-character rows and a last row of only 4 characters, "kort".
            File.WriteAllText(lang, new string('x', 1200) + "\r\n" + new string('y', 1200) + "\r\nkort\r\n");
            string kunder = Path.Combine(dir, "kunder.txt");
            File.Copy(Data("kunder.txt"), kunder);
            // The appended row 13 is 12 characters, a 10-digit number plus "Bo", which is much
            // shorter than the 40-character record.
            File.AppendAllText(kunder, "1900000013Bo\r\n");

            using (MainForm form = Open(lang))
            {
                Set(form, "nrOfPostsTextBox", "3");
                Assert.Contains("\nkort Rad: 3 ", Click(form, "showPostsButton_Click"));

                Set(form, "fileTextBox", kunder);
                Set(form, "pbTextBox", Data("postbeskrivning.xls"));
                Check(form, "chooseRowRadioButton");
                Set(form, "chooseLineTextBox", "12");
                Set(form, "nrOfPostsTextBox", "2");
                Check(form, "separateCheckBox");
                // The short record is split only as far as it reaches, so the namn field holds
                // just "Bo".
                Assert.Contains("\n1900000013|Bo Rad: 13", Click(form, "showPostsButton_Click"));

                Check(form, "fieldRadioButton");
                Set(form, "fieldNameTextBox", "namn");
                // The cut-short field on row 13 is reported as the shortest, with 2 characters.
                Assert.Contains("Rad 13 är kortast med 2 tecken!\nBo ", Click(form, "maxMinButton_Click"));
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SaveWritesTheLastResultUnderTheSuggestedName()
        {
            string target = Path.Combine(Path.GetTempPath(), "kontrollverktyg_" + Guid.NewGuid().ToString("N") + ".txt");
            string suggested = null;
            using (MainForm form = Open("varlen.txt"))
            using (Timer timer = new Timer { Interval = 200 })
            {
                Check(form, "postRadioButton");
                string result = Click(form, "maxMinButton_Click");

                // The modal dialog blocks the click, so a UI-thread timer polls every 200 ms. It
                // takes the first open form whose type is in System.Windows.Forms, which excludes
                // MainForm, and stops once it finds one.
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Namespace == "System.Windows.Forms");
                    if (dialog == null)
                        return;
                    timer.Stop();
                    try
                    {
                        // The suggested name is the combo box text ending in ".Outtake". It is
                        // replaced with the target path before Save is clicked.
                        ComboBox name = Controls(dialog).OfType<ComboBox>().First(c => c.Text.EndsWith(".Outtake"));
                        suggested = name.Text;
                        name.Text = target;
                        Controls(dialog).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                    }
                    catch (InvalidOperationException)
                    {
                        // No suggested name or no Save button: close the dialog so the test fails
                        // instead of waiting.
                        dialog.DialogResult = DialogResult.Cancel;
                    }
                };
                timer.Start();
                // This call returns only after the dialog has closed.
                Click(form, "saveButton_Click");

                Assert.Equal("varlen.txt.Outtake", suggested);
                // The saved file must hold exactly the last result, read as ISO-8859-1.
                Assert.Equal(result, File.ReadAllText(target, System.Text.Encoding.GetEncoding("iso-8859-1")));
            }
            File.Delete(target);
        }

        /// <summary>
        /// Yields every control under parent, at any depth, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in Controls(c))
                    yield return d;
            }
        }

        [Fact]
        public void HelpShowsTheTextOnceAndExitClosesTheWindow()
        {
            MainForm form = Open("kunder.txt");
            Click(form, "helpButton_Click");
            // Clicking help twice still shows the heading "VISA POSTER:" only once, so the help
            // text replaces the result instead of being appended.
            string help = Click(form, "helpButton_Click");
            Assert.StartsWith("Programmets uppgift är att ge en tydlig överblick", help);
            Assert.Equal(1, help.Split('\n').Count(l => l == "VISA POSTER:"));

            // Exit disposes the form, which is why this test does not wrap it in a using block.
            Click(form, "exitButton_Click");
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void InputMistakesGiveTheirMessages()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                // Sets the file, clicks show, and returns the whole result text, so each message
                // can be compared exactly.
                Func<string, string> show = file => { Set(form, "fileTextBox", file); return Click(form, "showPostsButton_Click"); };

                Assert.Equal("Du måste ange en fil.", show(""));
                Assert.Equal("Kan inte hitta filen!\r\n", show(Data("saknas.txt")));
                Assert.Equal("Kan inte visa fil med filändelsen xls", show(Data("postbeskrivning.xls")));

                Set(form, "nrOfPostsTextBox", "tio");
                Assert.Equal("Värdet i textrutan för antal poster måste vara numerisk.", show(Data("kunder.txt")));
                Set(form, "nrOfPostsTextBox", "0");
                Assert.Equal("Antalet poster måste vara mellan 1 och 200.", show(Data("kunder.txt")));
                Set(form, "nrOfPostsTextBox", "3");
                Get<CheckBox>(form, "beginningCheckBox").Checked = false;
                Assert.Equal("Du måste kryssa i minst en av följande val: Början/Mitten/Slutet!", show(Data("kunder.txt")));

                Check(form, "chooseRowRadioButton");
                Assert.Equal("Du måste välja vilken rad du vill börja på.", show(Data("kunder.txt")));
                Set(form, "chooseLineTextBox", "x");
                Assert.Equal("Radnumret måste vara numeriskt, försök igen!", show(Data("kunder.txt")));
                Set(form, "chooseLineTextBox", "11");
                // kunder.txt has 12 rows. Starting at row 11 with 3 rows needs rows 11-13, one too
                // many; starting at 12 needs rows 12-14, two too many.
                Assert.Equal("Antal rader i kombination med radstart överskrider filens totala radantal med 1 rad, försök igen!", show(Data("kunder.txt")));
                Set(form, "chooseLineTextBox", "12");
                Assert.Equal("Antal rader i kombination med radstart överskrider filens totala radantal med 2 rader, försök igen!", show(Data("kunder.txt")));

                Check(form, "separateCheckBox");
                Assert.Equal("Det behövs en postbeskrivning för att separera fälten!", show(Data("kunder.txt")));
                Set(form, "pbTextBox", Data("saknas.xls"));
                Assert.Equal("Kan inte hitta Excelfilen!\r\n", show(Data("kunder.txt")));
                // A text file given as the record description fails when it is read as Excel.
                Set(form, "pbTextBox", Data("kunder.txt"));
                Assert.StartsWith("Excelfilen kunde inte läsas: Invalid file", show(Data("kunder.txt")));
                Set(form, "pbTextBox", Data("postbeskrivning.xls"));
                // The file name is looked up in upper case, and varlen.txt has no entry in the
                // record description.
                Assert.Equal("Filnamnet VARLEN.TXT finns inte i postbeskrivningen.", show(Data("varlen.txt")));
                // The start row is set back to 1 so the row checks pass and the separator length
                // check is reached.
                Set(form, "chooseLineTextBox", "1");
                Set(form, "separateTextBox", "||");
                Assert.Equal("Separeringen får endast vara ett tecken långt!", show(Data("kunder.txt")));

                Func<string> maxMin = () => Click(form, "maxMinButton_Click");
                // No display option is chosen yet, neither records nor field.
                Assert.Equal("Du måste välja något visningsalternativ!", maxMin());
                Check(form, "fieldRadioButton");
                Assert.Equal("Du måste ange ett fältnamn!", maxMin());
                Set(form, "fieldNameTextBox", "POSTNR");
                Assert.Equal("Fältnamnet POSTNR finns inte i postbeskrivningen.", maxMin());
                Check(form, "nrToShowCheckBox");
                Set(form, "nrToShowTextBox", "13");
                // 13 rows to show is more than the 12 rows of kunder.txt.
                Assert.Equal("Antalet rader du angett överskrider filens totala radantal som är 12", maxMin());
                Set(form, "nrToShowTextBox", "två");
                Assert.Equal("Antal rader som ska visas måste vara numeriskt.", maxMin());
            }
        }

        [Fact]
        public void RecordDescriptionChecksSheetsAndColumns()
        {
            Type type = typeof(MainForm).Assembly.GetType("Soldatec.Windows.Applications.Kontrollverktyg.Presentation.ExcelFileHandler");
            // The handler type is not public, so it is created through a non-public constructor.
            // Its methods are fetched by name, and their results that are not return values come
            // back through the argument array.
            object handler = Activator.CreateInstance(type, true);
            Func<string, object[], bool> call = (name, args) => (bool)type.GetMethod(name).Invoke(handler, args);

            object[] read = { Data("postbeskrivning.xls"), "", null };
            // The sheet names of the workbook are returned in read[2].
            Assert.True(call("ReadExcelFile", read));
            Assert.Equal(new[] { "Allmänt", "Filer", "Postbeskrivning" }, (string[])read[2]);

            object[] sheet = { new[] { "Allmänt", "Filer", "Kodlista", "Postbeskrivning" }, null, "" };
            // The third sheet must be named Postbeskrivning. In this list the third sheet is
            // Kodlista, so the call fails with a message in sheet[2].
            Assert.False(call("GetSheet", sheet));
            Assert.Equal("Blad tre måste heta 'Postbeskrivning'.", sheet[2]);

            sheet = new object[] { read[2], null, "" };
            Assert.True(call("GetSheet", sheet));
            DataTable table = (DataTable)sheet[1];
            Assert.Equal(5, table.Rows.Count);
            object[] lengths = { table, "ORDER.TXT", "", new List<int>(), 15 };
            // For ORDER.TXT the field lengths come back in lengths[3] as 1 and 7.
            Assert.True(call("FindFieldLengths", lengths));
            Assert.Equal(new[] { 1, 7 }, (List<int>)lengths[3]);
            // A non-numeric START value in row 4 makes FindFieldLengths fail with a message.
            table.Rows[4]["START"] = "sju";
            lengths = new object[] { table, "ORDER.TXT", "", new List<int>(), 15 };
            Assert.False(call("FindFieldLengths", lengths));
            Assert.Equal("START-fältet måste vara numeriskt", lengths[2]);

            table.Columns.Remove("START");
            object[] file = { table, "KUNDER.TXT", "", new List<int>(), 40 };
            Assert.False(call("FindFileName", file));
            Assert.Equal("Det finns ingen START-kolumn i postbeskrivningen.", file[2]);
            table.Columns.Remove("FILNAMN");
            // With FILNAMN also removed, its message is reported instead of the START message.
            Assert.False(call("FindFileName", file));
            Assert.Equal("Kolumnen 'FILNAMN' saknas i postbeskrivningen, den måste finnas med.", file[2]);
        }
    }
}
