/*
 * FileHelpers record whose single array field receives every delimited value of one row.
 */
using FileHelpers;

namespace Soldatec.Kram.Kontroll.Flatfiler;

[DelimitedRecord(",")]
internal class DelimitedRowNoQuotes
{
    public string[] values;
}
