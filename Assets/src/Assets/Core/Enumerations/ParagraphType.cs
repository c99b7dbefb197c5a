/// <summary>
/// Paragraph kinds, each given an explicit integer from TEXT at 0 to EVENT_ICON at 7.
/// </summary>
public enum ParagraphType
{
	TEXT = 0,
	HEADLINE = 1, 
	PICTURE = 2, 
	WEB_LINK = 3, 
	LIST_ELEMENT = 4,
	EVENT_LINK = 5,
	EVENT_BUTTON = 6,
	EVENT_ICON = 7
}
