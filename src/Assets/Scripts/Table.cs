using System;
using System.Collections.Generic;

public class Table {
	public string text = string.Empty;
	public string[] lines = new string[0];

	public Table(string pText) {
		text = pText;
		lines = text.Replace("\r", string.Empty).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
	}

	// the rows under the header, each split into its cells
	public List<string[]> rows {
		get {
			List<string[]> res = new List<string[]>();
			for (int i = 1; i < lines.Length; i++)
				res.Add(lines[i].Split('\t'));
			return res;
		}
	}
}
