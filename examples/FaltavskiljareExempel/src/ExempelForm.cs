using System.Windows.Forms;
using Soldatec.Kram.Kontroll.Flatfiler;
using Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll;

namespace FaltavskiljareExempel
{
    /// <summary>
    /// Example host of the field-separator control: the check runs on "Kontrollera" and the
    /// log is written beside the file as &lt;file&gt;.log.
    /// </summary>
    public class ExempelForm : Form
    {
        public readonly FaltavskiljareUserControll Kontroll = new FaltavskiljareUserControll();

        public ExempelForm()
        {
            Text = "Fältavskiljarkontroll";
            ClientSize = Kontroll.Size;
            Controls.Add(Kontroll);

            // Same order as Globals.GetIndexNrtillCboxFastaFaltavskiljare.
            Kontroll.cboxFastaFaltavskiljare.DisplayMember = "Namn";
            foreach (var f in Globals.FastFaltavskiljarLista)
                Kontroll.cboxFastaFaltavskiljare.Items.Add(new ComboFaltavskiljare(f.Key, f.Value));
            Kontroll.cboxFastaFaltavskiljare.SelectedIndex = 0;
            Kontroll.cBoxAnnanFaltavskiljare.DisplayMember = "Namn";
            Kontroll.cBoxAnnanFaltavskiljare.Items.Add(new ComboTeckenFormat(Teckenformat.Tecken, "Tecken"));
            Kontroll.cBoxAnnanFaltavskiljare.SelectedIndex = 0;

            Kontroll.LaddaFil += (s, e) => Kontroll.LoggKnappen = false;
            Kontroll.StartaAnalys += (s, e) => MessageBox.Show(this, Kontrollera(), Text);
        }

        /// <summary>
        /// Checks the chosen file with the chosen separator and quote character, writes the log
        /// when "Skapa loggfil" is ticked and returns the result text.
        /// </summary>
        public string Kontrollera()
        {
            char? faltavskiljare;
            if (Kontroll.rbtFastaFaltavskiljare.Checked)
                faltavskiljare = (Kontroll.cboxFastaFaltavskiljare.SelectedItem as ComboFaltavskiljare)?.Kod;
            else
                faltavskiljare = Kontroll.txtAnnanFaltavskiljare.Text.Length > 0 ? Kontroll.txtAnnanFaltavskiljare.Text[0] : (char?)null;
            char? textavgransare = Kontroll.rbtCitationstecken.Checked ? '"' : Kontroll.rbtEnkelCitat.Checked ? '\'' : (char?)null;

            var kontroll = new Faltavskiljarkontroll();
            kontroll.InitieraFaltavskiljarKontroll(Kontroll.txtFilnamn.Text, faltavskiljare, null, textavgransare, 0);
            bool ok = kontroll.KontrolleraEnskildFil();
            Flatfilslogg logg = kontroll.Paketlogg.Filloggar[0];

            if (Kontroll.LoggTillFil)
            {
                Kontroll.LoggFilnamn = Kontroll.txtFilnamn.Text + ".log";
                LogWriter.SkrivForkonverteringskontrollogg(Kontroll.LoggFilnamn, Globals.ArbetsloggEncoding, logg);
                Kontroll.LoggKnappen = true;
            }
            return ok ? "Inga fel påträffades." : logg.AntalFel + " fel påträffades.";
        }
    }
}
