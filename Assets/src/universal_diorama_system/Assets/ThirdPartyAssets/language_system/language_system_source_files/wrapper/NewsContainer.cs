/*
 * XML root holding the list of News elements.
 */
using System.Xml.Serialization;

public class NewsContainer{
	[XmlElement("News")]
	public News[] news;
}
