/*
 * Holds the names used to find localization text: language codes, a master file prefix, and a map
 * from label category to file name fragment.
 */
using UnityEngine;

public static class LocalizationConstants {
	public enum Categories{
		StatLabels,
		TrophyLabels,
		MenuLabels,
		FacebookLabels,
		LBLabels,
		TrailLabels,
		LifeLabels,
		VIPLabels,
		TutorialLabels,
		GameLabels,
	}

	//CHOOSE VALID LOCALIZATION LANGUAGE
	public static string Language_French = "fr";
	public static string Language_Italian = "it";
	public static string Language_German = "de";
	public static string Language_CastilianSpanish = "es-ES";
	/// <summary>
	/// Region code 419 is the UN M.49 code for Latin America and the Caribbean.
	/// </summary>
	public static string Langauge_LatinAmericanSpanish = "es-419";
	public static string Language_BrazilianPortuguese = "pt-BR";
	public static string Language_UnitedStatesEnglish = "en-US";


	public static string masterTextFileName = "masterText_";

	/// <summary>
	/// Returns a lowercase fragment for every category except LBLabels, which gives "LB"; a value
	/// outside the enum, such as a cast integer, gives "error".
	/// </summary>
	public static string CategoryToFileName(Categories enteredCategory){
		switch(enteredCategory){
		case Categories.StatLabels:
			return "stats";
		case Categories.TrophyLabels:
			return "trophy";
		case Categories.MenuLabels:
			return "menu";
		case Categories.FacebookLabels:
			return "facebook";
		case Categories.LBLabels:
			return "LB";
		case Categories.TrailLabels:
			return "trails";
		case Categories.LifeLabels:
			return "life";
		case Categories.VIPLabels:
			return "vip";
		case Categories.TutorialLabels:
			return "tutorial";
		case Categories.GameLabels:
			return "game";
		default:
			return "error";
		}
	}
}
