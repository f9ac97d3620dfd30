/*
 * Exposes localization terms as static string properties grouped by category, each property
 * looking its term up through LocalizationManager every time it is read. Nothing is cached, so a
 * read after the language changes returns the new language's text. Each key joins the nested class
 * name and the property name with a slash.
 */
using UnityEngine;


namespace I2.Loc
{
  	/// <summary>
  	/// Holder only; callers reach terms as ScriptLocalization.Category.Term.
  	/// </summary>
  	public static class ScriptLocalization 
	{
		    /// <summary>
		    /// Terms under the LocalMultiplayer category, covering server codes, connection results
		    /// and starting a local match.
		    /// </summary>
		    public static class LocalMultiplayer 
			{ 
			  				/// <summary>
			  				/// Each getter passes the full Category/Term key, so renaming a term in
			  				/// the localization data without changing this string makes the lookup
			  				/// stop matching.
			  				/// </summary>
			  				public static string Txt_InvalidServerCode { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Txt_InvalidServerCode"); }}
				  				public static string Txt_ServerNotFound { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Txt_ServerNotFound"); }}
				  				public static string Txt_ServerCode { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Txt_ServerCode"); }}
				  				public static string Txt_ServerCreated { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Txt_ServerCreated"); }}
				  				public static string Btn_StartMatch { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Btn_StartMatch"); }}
				  				public static string Txt_WaitingForHostToStart { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Txt_WaitingForHostToStart"); }}
				  				public static string Txt_ConnectionRefused { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Txt_ConnectionRefused"); }}
				  				public static string Txt_LobbyFull { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Txt_LobbyFull"); }}
				  				public static string Txt_AttemptingToConnectToServer { get { return LocalizationManager.GetTranslation ("LocalMultiplayer/Txt_AttemptingToConnectToServer"); }}
			  			} 
		    /// <summary>
		    /// Terms under the Match category.
		    /// </summary>
		    public static class Match 
			{ 
			  				public static string Txt_HasBecomeJaws { get { return LocalizationManager.GetTranslation ("Match/Txt_HasBecomeJaws"); }}
				  				public static string Txt_KillShot { get { return LocalizationManager.GetTranslation ("Match/Txt_KillShot"); }}
			  			} 
		    /// <summary>
		    /// Terms under the Skins category: the selection heading and one display name per shark
		    /// skin.
		    /// </summary>
		    public static class Skins 
			{ 
			  				public static string Txt_SelectYourSkins { get { return LocalizationManager.GetTranslation ("Skins/Txt_SelectYourSkins"); }}
				  				public static string Txt_SharkNameBasking { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameBasking"); }}
				  				public static string Txt_SharkNameBattleScarred { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameBattleScarred"); }}
				  				public static string Txt_SharkNameBull { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameBull"); }}
				  				public static string Txt_SharkNameGoblin { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameGoblin"); }}
				  				public static string Txt_SharkNameHammerhead { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameHammerhead"); }}
				  				public static string Txt_SharkNameJaws { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameJaws"); }}
				  				public static string Txt_SharkNameMechaJaws { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameMechaJaws"); }}
				  				public static string Txt_SharkNameThresher { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameThresher"); }}
				  				public static string Txt_SharkNameTiger { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameTiger"); }}
				  				public static string Txt_SharkNameWhale { get { return LocalizationManager.GetTranslation ("Skins/Txt_SharkNameWhale"); }}
			  			} 
		 
  	}
}
