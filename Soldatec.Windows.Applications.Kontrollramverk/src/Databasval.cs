/*
 * A user control where the user chooses either a new database by name or an existing one from a
 * filled combo box.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Soldatec.Windows.Applications.Kontrollramverk
{
    public partial class Databasval : UserControl
    {
        public Databasval()
        {
            InitializeComponent();
        }

        public void FyllComboBoxen(List<string> listan)
        {
            comboBoxDatabaser.DataSource = listan;
        }

    }
}
