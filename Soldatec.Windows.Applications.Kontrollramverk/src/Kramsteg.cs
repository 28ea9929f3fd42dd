/*
 * Lists ten steps in declaration order, so Start is 0 and ArkiveringNormaliserat is 9.
 */
namespace Soldatec.Windows.Applications.Kontrollramverk;

public enum Kramsteg
{
   Start,
   Grundkontroll,
   Forkonverteringskontroll,
   Konvertering,
   Leveranskontroll,
   InfogaTjansteanteckningar,
   ImportTillLeveransDB,
   ImportTillArkis,
   ArkiveringOriginal,
   ArkiveringNormaliserat
}
