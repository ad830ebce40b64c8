using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class LocalizationManager : MonoBehaviour {

	// First row: "Key" and the languages as SystemLanguage spells them; first column: the key.
	public TextAsset localizationFile;

	private Dictionary<string, string> texts;

	public string GetLocalizedString(string key){
		if(texts == null){
			ReadTexts();
		}
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}

	void ReadTexts(){
		texts = new Dictionary<string, string>();
		// RemoveEmptyEntries makes "\r\n" a single break and drops blank rows.
		string[] rows = localizationFile.text.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
		string[] languages = rows[0].Split(',');
		int column = Array.IndexOf(languages, Application.systemLanguage.ToString());
		// Index 0 is the Key column, so anything below 1 means the system language has no column
		// of its own, and English is used instead.
		if(column < 1){
			column = Array.IndexOf(languages, SystemLanguage.English.ToString());
		}
		for(int i = 1; i < rows.Length; i++){
			// a comma outside double quotes ends a cell
			string[] cells = Regex.Split(rows[i], ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
			texts[Unquote(cells[0])] = Unquote(cells[column]);
		}
	}

	// A cell in double quotes may hold commas; a doubled quote inside stands for one.
	static string Unquote(string cell){
		return cell.StartsWith("\"") ? cell.Substring(1, cell.Length - 2).Replace("\"\"", "\"") : cell;
	}
}
