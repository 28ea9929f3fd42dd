/*
 * Defines fixed integer codes for archive types. The values are sparse, running from 4 to 21 with
 * gaps, so each code must be referenced by name.
 */
namespace Soldatec.Arkiskoder;

public class KodArkivtyp
{
    public const int CentralaJudiciellaArkiv = 4;
    public const int CentralaKyrkligaArkiv = 5;
    public const int RegionalaJudiciellaArkiv = 8;
    public const int RegionalaKyrkligaArkiv = 9;
    public const int RegionalaKyrkligaJudiciella = 10;
    public const int LokalaJudiciellaArkiv = 14;
    public const int LokalaKyrkligaArkiv = 15;
    public const int Kontraktsprostarkiv = 16;
    public const int Landsfiskalsarkiv = 21;
}
