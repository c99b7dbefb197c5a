/*
 * The XML root that collects every "Language" element into an array.
 */
using UnityEngine;
using System.Xml.Serialization;

public class LanguageContainer {
    [XmlElement("Language")]
    public Language[] languages;
}
