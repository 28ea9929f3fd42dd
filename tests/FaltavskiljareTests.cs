using System.Reflection;
using System.Windows.Forms;
using FaltavskiljareExempel;
using Xunit;

namespace Kontroll.Tests
{
    public class FaltavskiljareTests
    {
        private static string Kopia(string namn)
        {
            // The random part gives every call its own copy, so one copy can be locked while the
            // others are read.
            string fil = Path.Combine(Path.GetTempPath(), "faltavskiljare_" + Guid.NewGuid().ToString("N") + "_" + namn);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Faltavskiljare", namn), fil);
            return fil;
        }

        [Fact]
        public void HittaFaltavskiljareGuessesSeparatorAndQuote()
        {
            using (var form = new ExempelForm())
            {
                var uc = form.Kontroll;
                Assert.Equal('|', uc.HittaFaltavskiljare(Kopia("lika.txt")));
                // lika.txt has no quoted fields, so the no-quote option is chosen.
                Assert.True(uc.rbtIngenTextavgransare.Checked);
                // semicolon and a quote on a file shorter than AntalRader
                Assert.Equal(';', uc.HittaFaltavskiljare(Kopia("semikolon.txt")));
                Assert.True(uc.rbtCitationstecken.Checked);
                // a Windows-1252 byte (0xA3 = '£') without byte order mark
                Assert.Equal('£', uc.HittaFaltavskiljare(Kopia("pund.txt")));
                Assert.Null(uc.HittaFaltavskiljare(Kopia("ingen.txt")));
                Assert.Null(uc.HittaFaltavskiljare(""));

                // a file another program holds gives the message instead of an exception
                string upptagen = Kopia("lika.txt");
                bool visad = false;
                // FileShare.None keeps HittaFaltavskiljare from opening the file. Without the
                // timer closing the message box, the call would block.
                using (new FileStream(upptagen, FileMode.Open, FileAccess.Read, FileShare.None))
                    MedDialog(dialog => { visad = true; dialog.Close(); }, () => Assert.Null(uc.HittaFaltavskiljare(upptagen)));
                Assert.True(visad);

                // picked with "..." as a user does: a file without separator after one with
                Valj(uc, Kopia("semikolon.txt"));
                Valj(uc, Kopia("ingen.txt"));
                Assert.Equal("", uc.txtAnnanFaltavskiljare.Text);
                Assert.True(uc.rbtIngenTextavgransare.Checked);
            }
        }

        private static void Valj(Control uc, string fil)
        {
            MedDialog(dialog =>
            {
                var alla = new List<Control> { dialog };
                // The list grows while it is walked, so nested controls are collected too.
                for (int i = 0; i < alla.Count; i++)
                    alla.AddRange(alla[i].Controls.Cast<Control>());
                // This relies on the dialog's editable combo box for the path and a button
                // labelled "Open".
                alla.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = fil;
                alla.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            }, () => uc.GetType().GetMethod("btnHamtaFil_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(uc, new object[] { null, EventArgs.Empty }));
        }

        // Runs handling while a timer answers the first dialog that it opens.
        private static void MedDialog(Action<Form> iDialogen, Action handling)
        {
            // A Windows Forms timer ticks through the message loop, which a modal dialog keeps
            // running, so the tick comes while handling is blocked in the dialog.
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    // The test's form lives in another namespace, so only a form from
                    // System.Windows.Forms counts as the dialog.
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Namespace == "System.Windows.Forms");
                    if (dialog == null)
                        return;
                    // Stopped before answering, so iDialogen runs only once.
                    timer.Stop();
                    iDialogen(dialog);
                };
                timer.Start();
                handling();
            }
        }

        private static string KontrolleraMedLogg(string namn, out ExempelForm form)
        {
            form = new ExempelForm();
            var uc = form.Kontroll;
            uc.txtFilnamn.Text = Kopia(namn);
            // '|' is chosen through the index Globals gives it. The control's single check box is
            // checked, and the log at LoggFilnamn is read afterwards.
            uc.cboxFastaFaltavskiljare.SelectedIndex = Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll.Globals.GetIndexNrtillCboxFastaFaltavskiljare('|');
            uc.Controls.OfType<CheckBox>().Single().Checked = true;
            return form.Kontrollera();
        }

        [Fact]
        public void KontrolleraWritesLogForEqualAndDifferingFieldCounts()
        {
            string svar = KontrolleraMedLogg("lika.txt", out ExempelForm form);
            using (form)
            {
                Assert.Equal("Inga fel påträffades.", svar);
                string logg = File.ReadAllText(form.Kontroll.LoggFilnamn);
                Assert.Contains("Alla rader har samma antal fält (3 fält per rad)", logg);
                Assert.Contains("Inga fel påträffades", logg);
            }

            svar = KontrolleraMedLogg("olika.txt", out form);
            using (form)
            {
                Assert.NotEqual("Inga fel påträffades.", svar);
                string logg = File.ReadAllText(form.Kontroll.LoggFilnamn);
                Assert.DoesNotContain("Alla rader har samma antal fält", logg);
                Assert.Contains("Följande rad har", logg);
                // olika.txt has two rows with 3 fields and one, row 2, with 2.
                Assert.Contains("3 fält per rad - Antal förekomster: 2", logg);
                Assert.Contains("2 fält per rad - Antal förekomster: 1", logg);
                Assert.Contains("Rad: 2", logg);
            }
        }
    }
}
