using UnityEngine;

/// <summary>
/// Wrapper over Unity's clipboard access.
/// </summary>
public static class ClipboardSupplier
{
	/// <summary>
	/// Puts <paramref name="text"/> on the system clipboard.
	/// </summary>
	public static void CopyToClipboard(string text)
	{
		// The whole clipboard content is replaced.
		GUIUtility.systemCopyBuffer = text;
	}
}
