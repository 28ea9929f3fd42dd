/*
 * One error message with an optional row, column and element; ToString adds the location only when
 * Row is set.
 */
namespace Soldatec.Xml {
	public class XmlError {
		public int? Row { get; set; }
		public int? Pos { get; set; }
		public string Message { get; set; }
		public string Element { get; set; }

		public override string ToString() {
			return Row.HasValue ? $"Rad {Row}, Pos {Pos} ({Element}): {Message}" : Message;
		}
	}
}
