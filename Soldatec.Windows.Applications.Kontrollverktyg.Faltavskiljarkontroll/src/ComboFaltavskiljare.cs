
/*
 * Two small immutable pairs that bind a code to a display name: one pairs a separator character
 * with its name, the other pairs a Teckenformat value with its name.
 */
namespace Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll
{
    public class ComboFaltavskiljare
    {
        private readonly char kod;
        private readonly string namn;

        public string Namn { get { return namn; } }
        public char Kod { get { return kod; } }

        /// <summary>
        /// Both values are set once here and only exposed through getters, so an instance never
        /// changes after construction; namn is stored as given.
        /// </summary>
        public ComboFaltavskiljare(char kod, string namn)
        {
            this.kod = kod;
            this.namn = namn;
        }
    }

    public class ComboTeckenFormat
    {
        private readonly Teckenformat kod;
        private readonly string namn;

        public string Namn { get { return namn; } }
        public Teckenformat Kod { get { return kod; } }

        public ComboTeckenFormat(Teckenformat kod, string namn)
        {
            this.kod = kod;
            this.namn = namn;
        }
    }
}
