using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.DatabaseImport
{
    /// <summary>
    /// Entry point for creating the target database and loading a package into it; SkapaDatabas
    /// must succeed before the import.
    /// </summary>
    public interface IDbImport
    {
        /// <summary>
        /// Skapar en databas med det valda namnet om det inte redan finns.
        /// Kastar DatabaseImportException om databasen redan finns.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool SkapaDatabas(DbImportSettings settings);

        /// <summary>
        /// Skapar tabell för varje textfil samt importerar dessa. Kastar DatabaseImportException
        /// om tabellen inte kan skapas.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="paket"></param>
        /// <returns></returns>
        bool ImporteraTextfilerTillDatabas(DbImportSettings settings, Paket paket);
    }
}
