/*
 * Builds localization keys of the form "Tab/Id" from a LocalizationTab name, then reads them from
 * or writes them to the I2 localization sources.
 */
using I2.Loc;

public static class Services
{
	public enum LocalizationTab
	{
		Achievements,
		Lobby,
		Skins,
		LocalMultiplayer,
		Match,
		Settings,
		Loading,
		Dialog,
		RateBox,
		GameModes
	}

    public static string GetTranslationByID(LocalizationTab tab, string id)
    {
	    return LocalizationManager.GetTranslation(tab + "/" + id);
    }

    public static void GenerateLocalization(LocalizationTab tab, string termName, string defaultString)
    {
	    LanguageSourceData sourceData = LocalizationManager.Sources[0];
	    // Example: Dialog and Txt_PurchasingUnavailable give "Dialog/Txt_PurchasingUnavailable".
	    // Only the first language of the first source is written, and the term is created if it is
	    // missing.
	    string term = tab + "/" + termName;
	    string translation = defaultString;

	    TermData termData;
	    
	    if (sourceData.ContainsTerm(term))
		    termData = sourceData.GetTermData(term);
	    else
		    termData = sourceData.AddTerm(term);
	    
	    termData.Languages[0] = translation;
    }
    
}
