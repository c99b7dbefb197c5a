using System.Reflection;

/// <summary>
/// The texts of the system (buttons, notices) in the actual language. Each string is the text of the paragraph
/// of the term 'core_system' whose id is the name of the string without its leading underscore.
/// </summary>
public static class SystemTerm
{
	public static string _cancel = string.Empty;
	public static string _close = string.Empty;
	public static string _download = string.Empty;
	public static string _error = string.Empty;
	public static string _get_started = string.Empty;
	public static string _ignore = string.Empty;
	public static string _loading = string.Empty;
	public static string _low = string.Empty;
	public static string _mail_us = string.Empty;
	public static string _medium = string.Empty;
	public static string _newer = string.Empty;
	public static string _no = string.Empty;
	public static string _no_deeper_level = string.Empty;
	public static string _no_higher_level = string.Empty;
	public static string _ok = string.Empty;
	public static string _older = string.Empty;
	public static string _open = string.Empty;
	public static string _optimal = string.Empty;
	public static string _save = string.Empty;
	public static string _save_as = string.Empty;
	public static string _show_screen_on_startup = string.Empty;
	public static string _visit_us_at = string.Empty;
	public static string _yes = string.Empty;

	/// <summary>
	/// Sets every public static string field whose name starts with '_' to the text of the
	/// paragraph of coreSystem with that name minus the underscore. A new system text therefore
	/// needs only a new field here. A null term leaves the current texts as they are.
	/// </summary>
	public static void UpdateStrings(LanguageTerm coreSystem){
		if(coreSystem == null) return;
		foreach (FieldInfo field in typeof(SystemTerm).GetFields(BindingFlags.Public | BindingFlags.Static)) {
			if(field.FieldType == typeof(string) && field.Name.StartsWith("_")){
				// Substring(1) drops the leading underscore, so _save_as reads the paragraph
				// save_as; the null target is needed because the fields are static.
				field.SetValue(null, coreSystem.GetParagraphText(field.Name.Substring(1)));
			}
		}
	}
}
