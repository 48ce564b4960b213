using System;
using UnityEngine;
using System.Xml;
using System.Text;
using System.Collections.Generic;

public class TextManager : MonoBehaviour
{
	public static TextManager Instance;
	
	public string Default_language;
	
	public Transform[] Autoinit;
	
	#if !UNITY_WP8

	private StringBuilder builder;
	
	List<string> ids;
	List<string> values;

	private string getLanguageCode() {
		if (Application.systemLanguage == SystemLanguage.French) {
			return "fr";
		} else if (Application.systemLanguage == SystemLanguage.German) {
			return "ge";
		} else if (Application.systemLanguage == SystemLanguage.Italian) {
			return "it";
		} else if (Application.systemLanguage == SystemLanguage.Portuguese) {
			return "po";
		} else if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian || Application.systemLanguage == SystemLanguage.Belarusian) {
			return "ru";
		} else if (Application.systemLanguage == SystemLanguage.Spanish) {
			return "sp";
		} else {
			return Default_language;
		}
	}

	public void fakeAwake() {
		Awake();
	}	
	
	void Awake () {
		Instance = this;
		builder = new StringBuilder(32);
		builder.EnsureCapacity(32);
		builder.Capacity = 32;
		string res_path = "texts/values-" + getLanguageCode() + "/strings";
		TextAsset load_xml = (TextAsset) Resources.Load(res_path, typeof(TextAsset));
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(load_xml.text);

		XmlNode xml_resources = xml.LastChild;
		ids = new List<string>();
		values = new List<string>();

		foreach(XmlNode item in xml_resources.ChildNodes) {
			string resourcesType = item.LocalName;
			if(resourcesType == "string") {
				ids.Add("@" + item.Attributes["name"].Value);
				string item_val = item.InnerText;
				string new_item_val = string.Empty;
				
				//Shielding standart newlines
				for (int i = 0; i < item_val.Length; i++) {
					if(item_val[i]=='\\' && (i + 1) < item_val.Length && item_val[i + 1]=='n') {
						new_item_val += '\n';
						++i;
					}else {
						new_item_val += item_val[i];
					}
				}
				
				values.Add(new_item_val);
			}
		}

		//Initializing objects 
		if(Autoinit!=null && Autoinit.Length>0)
		{
			for(int i=0;i<Autoinit.Length;i++)
			{
				Localize(Autoinit[i]);
			}
		}
	}

	//Gets text in specific language
	public string GetLoc(string id) {
		for(int i=0; i<ids.Count; i++) {
			if(ids[i]==id) return values[i];
		}
		
		return id;
	}

	//Gets text from specific language
	public string GetText(string text) {
		for(int i=0; i<values.Count; i++) {
			if(values[i]==text) return ids[i];
		}
		
		return text;
	}
	
	//Localalizes textobjects with id and optionally scales text
	public void Localize(Transform root) {
		TextMesh textMesh = root.GetComponent<TextMesh>();
		
		if(textMesh != null && !string.IsNullOrEmpty(textMesh.text) && textMesh.text[0] == '@') {
			//Checking scaling
			string[] extra_data = textMesh.text.Split('/');
			float max_len = textMesh.text.Length;
			if(extra_data.Length>1)
				max_len = int.Parse(extra_data[1]);
			
			string new_text = GetLoc(extra_data[0]);
			
			if(extra_data.Length > 1) 
			{			
				float xScale = max_len / new_text.Length;
				if(xScale>1) 
					xScale = 1;

				textMesh.characterSize *= xScale;
			}
				
			textMesh.text = new_text;
		}
		
		for(int i=0; i<root.childCount; i++)
			Localize(root.GetChild(i));

	}
	
	public string FormatNum(int num, string postfix = null, string prefix = null) {
		builder.Length = 0;
		
		if(num==0)
		{
			builder.Append ("0");
		}
		else
		{
			while (num > 0) 
			{
				int numBlock = num % 1000;
				builder.Insert(0, numBlock);
				num /= 1000;
				if (num > 0) 
				{
					if (numBlock < 10) 
					{
						builder.Insert(0, "00");
					} 
					else if (numBlock < 100) 
					{
						builder.Insert(0, "0");
					}
				}
				if(num>0)
					builder.Insert(0, ",");//For USA   
			}
		}
		
		if (prefix != null) 
		{
			builder.Insert(0, prefix);
		}
		
		if (postfix != null) 
		{
			builder.Append(postfix);
		}
		
		return builder.ToString();
	}
	#endif
}
