using UnityEngine;
using System;

[Serializable]
public class LocalizationSettings : ScriptableObject{
   public string[] sheetTitles;
   
   public bool useSystemLanguagePerDefault = true;
   public string defaultLangCode = "EN";
   
   /// <summary>
   /// Matches a code case-insensitively by upper-casing it and comparing it with each enum name, so
   /// "en" gives EN. An unknown code logs an error and falls back to EN.
   /// </summary>
   public static LanguageCode GetLanguageEnum(string langCode)
   {
      langCode = langCode.ToUpper();
      LanguageCode[] availableLanguageCodes = (LanguageCode[])System.Enum.GetValues(typeof(LanguageCode));
		foreach(LanguageCode targetCode in availableLanguageCodes)
		{
			if(targetCode + string.Empty == langCode)
				return targetCode;
		}
		Debug.LogError("ERORR: There is no language: [" + langCode + "]");
      return LanguageCode.EN;
	}
}
