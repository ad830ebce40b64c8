using UnityEngine;
using System;
using System.Collections.Generic;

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
		string[] rows = localizationFile.text.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
		string[] languages = rows[0].Split(',');
		int column = Array.IndexOf(languages, Application.systemLanguage.ToString());
		if(column < 1){
			column = Array.IndexOf(languages, SystemLanguage.English.ToString());
		}
		for(int i = 1; i < rows.Length; i++){
			string[] cells = rows[i].Split(',');
			texts[cells[0]] = cells[column];
		}
	}
}
