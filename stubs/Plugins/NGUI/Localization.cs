// Stands in for NGUI's Localization and UILocalize: keys are read from the CSV text asset "Localization" under Resources.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary;

	// The first row names the columns: KEY, then one column per language; the first language is used.
	static void Load()
	{
		if (mDictionary != null) return;
		mDictionary = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) return;
		List<List<string>> rows = ReadCsv(asset.text);
		if (rows.Count == 0) return;
		for (int i = 1; i < rows.Count; i++)
		{
			List<string> row = rows[i];
			if (row.Count < 2 || string.IsNullOrEmpty(row[0])) continue;
			string[] values = new string[row.Count - 1];
			for (int c = 1; c < row.Count; c++) values[c - 1] = row[c].Replace("\\n", "\n");
			mDictionary[row[0]] = values;
		}
	}

	static List<List<string>> ReadCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; i++)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch != '"') cell.Append(ch);
				else if (i + 1 < text.Length && text[i + 1] == '"') cell.Append(text[++i]);
				else quoted = false;
			}
			else if (ch == '"') quoted = true;
			else if (ch == ',')
			{
				row.Add(cell.ToString());
				cell.Length = 0;
			}
			else if (ch == '\n' || ch == '\r')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				row.Add(cell.ToString());
				cell.Length = 0;
				if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
				row = new List<string>();
			}
			else cell.Append(ch);
		}
		row.Add(cell.ToString());
		if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
		if (rows.Count > 0 && rows[0].Count > 0) rows[0][0] = rows[0][0].TrimStart('\uFEFF');
		return rows;
	}

	public static string Get(string key)
	{
		Load();
		string[] values;
		if (key == null || !mDictionary.TryGetValue(key, out values)) return key;
		if (!string.IsNullOrEmpty(values[0])) return values[0];
		return key;
	}
}

public class UILocalize : MonoBehaviour
{
	[SerializeField] string mKey;
	bool mStarted;

	public string key
	{
		get { return mKey; }
		set
		{
			mKey = value;
			if (mStarted && enabled) OnLocalize();
		}
	}

	protected virtual void OnEnable()
	{
		if (mStarted) OnLocalize();
	}

	protected virtual void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	// The label shows the text of the key (a label without a key takes its own text as the key).
	void OnLocalize()
	{
		UILabel label = NGUITools.Peek<UILabel>(gameObject);
		if (label == null) return;
		if (string.IsNullOrEmpty(mKey)) mKey = label.text;
		if (!string.IsNullOrEmpty(mKey)) label.text = Localization.Get(mKey);
	}
}
