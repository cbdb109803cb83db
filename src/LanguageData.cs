/*
 * Maps translation XML for XmlSerializer: a Translation root holds an entries list, and each entry
 * element carries a name attribute and the translated text.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("Translation")]
public class LanguageData
{
    [XmlArray("entries")]
    [XmlArrayItem("entry")]
    public List<SingleTranslation> Translations = new List<SingleTranslation>();

    public class SingleTranslation
    {
        [XmlText]
        public string Entry;

        [XmlAttribute("name")]
        public string Name;
    }
}
