using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads a CSV sheet one row at a time. A quoted field may hold commas, line breaks and doubled quotes.
/// </summary>
public class CSVParser {
	
	string text;
	int position;
	
	public CSVParser (string text) {
		this.text = text;
	}
	
	/// <summary>
	/// The next row's fields, or null after the last row. Blank lines are skipped.
	/// </summary>
	public string[] GetNextLine () {
		while (position < text.Length && (text[position] == '\n' || text[position] == '\r')) {
			position++;
		}
		if (position >= text.Length) {
			return null;
		}
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (; position < text.Length; position++) {
			char c = text[position];
			if (quoted) {
				if (c == '"' && position + 1 < text.Length && text[position + 1] == '"') {
					field.Append('"');
					position++;
				}
				else if (c == '"') {
					quoted = false;
				}
				else {
					field.Append(c);
				}
			}
			else if (c == '"') {
				quoted = true;
			}
			else if (c == ',') {
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\n' || c == '\r') {
				break;
			}
			else {
				field.Append(c);
			}
		}
		fields.Add(field.ToString());
		return fields.ToArray();
	}
}
