/*
 * Loads every .txt file in the data folder into a Table keyed by file name, only once unless
 * reload is asked for. An unknown name gives an empty table with no rows.
 */
using System;
using System.Collections.Generic;
using System.IO;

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
