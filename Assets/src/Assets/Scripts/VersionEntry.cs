/*
 * XML types for the version list: VersionEntries holds entries, and each VersionEntry reads id,
 * version, download and whatsNew from attributes.
 */
using System.Xml.Serialization;

public class VersionEntries
{
	public VersionEntries()
	{
	}

	public VersionEntry[] entries;
}

public class VersionEntry
{
	public VersionEntry()
	{
	}

	[XmlAttributeAttribute("id")]
	public string id;
	[XmlAttributeAttribute("version")]
	public string version;
	[XmlAttributeAttribute("download")]
	public string download;
	[XmlAttributeAttribute("whatsNew")]
	public string whatsNew;
}
