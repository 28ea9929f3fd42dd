/*
 * Builds the program's help text, in Swedish, for a caller to show. HelpText appends an
 * introduction and three headed sections in a fixed order to the instance's builder, then hands
 * that same builder back.
 */
using System.Text;
using System.Windows.Forms;

namespace Soldatec.Windows.Applications.Kontrollverktyg.Presentation {
	class Help {

		/// <summary>
		/// The builder lives as long as the Help instance, so each call of HelpText appends the
		/// full text again after whatever earlier calls left.
		/// </summary>
		StringBuilder sb = new StringBuilder();

		/// <summary>
		/// Denna metod skapar text till hjälpfilen
		/// </summary>
		/// <returns></returns>
		public StringBuilder HelpText() {
			sb.Append("Programmets uppgift är att ge en tydlig överblick över poster/fält i en flatfil med fasta postlängder.\n\n");

			// Each line ends with \n. Every block except the last ends its final line with \n\n,
			// which leaves a blank line before the next heading.
			sb.Append("ALLMÄNT:\n");
			sb.Append("Först ska önskad fil hämtas, den ska vara en flatfil med fasta postlängder.\n");
			sb.Append("Att en fil har fasta postlängder kan undersökas med funktionen 'Post (max och min)' under flik 2.\n");
			sb.Append("En postbeskrivningsfil behövs vid följande två tillfällen:\n");
			sb.Append("* När Separera är angiven under 'Visa poster', den behövs då för att läsa in fältlängderna.\n");
			sb.Append("* När fält är angivet under 'Post- och fältlängder', den behövs då för att hitta fältet i filen.\n");
			sb.Append("Spara-knappen sparar resultatet till en textfil av typen RTF (Rich Text Format).\n\n");
			
			sb.Append("VISA POSTER:\n");
			sb.Append("Först ska man visa det antal poster som ska visas, högst 200 poster kan visas per gång.\n");
			sb.Append("Ett val ska sedan göras där man bestämmer vilka poster man vill visa, det finns tre alternativ:\n");
			sb.Append("* Början/mitten/slutet: Alla kombinationer av dessa tre är tillåtna.\n");
			sb.Append("* Slumpa: Programmet slumpar ut en post att starta från.\n");
			sb.Append("* Starta från rad: Användaren väljer själv vilken post programmet ska starta från.\n");
			sb.Append("Om Separera har angivits så separeras fälten med ett tecken, om inget tecken anges så separeras fälten med |.\n\n");

			sb.Append("POST- OCH FÄLTLÄNGDER:\n");
			sb.Append("Här visas information om de max och minlängder:\n");
			sb.Append("* Post (max och min): Visar den längsta och kortaste posten i filen.\n");
			sb.Append("* Fält (max och min): Visar det längsta och kortaste fältet för ett av användaren angivet fält.\n");
			sb.Append("Ifall det finns flera träffar med samma max/min-längd kan man välja att visa dessa genom att välja Visa antal filer och ange önskat antal.\n");
			// The instance's own builder is returned rather than a string, so later calls on this
			// instance also change what the caller holds.
			return sb;
		}
		
	}
}
