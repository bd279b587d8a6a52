using System;
using System.Collections.Generic;
using System.IO;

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

public class Tables {
	public static Tables instance = new Tables();
	public static string folder = Path.Combine(AppContext.BaseDirectory, "data");
	private Dictionary<string, Table> tables = new Dictionary<string, Table>();

	public void LoadTables(bool reload) {
		if (tables.Count > 0 && !reload)
			return;
		tables.Clear();
		foreach (string file in Directory.GetFiles(folder, "*.txt"))
			tables[Path.GetFileNameWithoutExtension(file)] = new Table(File.ReadAllText(file));
	}

	public static Table GetTable(string name) {
		if (!instance.tables.ContainsKey(name))
			return new Table(string.Empty);
		return instance.tables[name];
	}
}
