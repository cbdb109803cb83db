/*
 * Loads one XML table of translations per language and turns keys into display strings for the
 * language chosen in GameSettings. Init parses each TextAsset into a static dictionary, then
 * applies the saved language. TranslateText components subscribe to ELanguageChanged to refresh.
 * Translate looks a key up with fallbacks, fills in placeholders, unescapes sequences, applies a
 * text style and adds optional surrounding text. CheckMissingTranslations writes each key and the
 * languages lacking it to a local text file.
 */
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.IO;
using UnityEngine;

public class TranslateUtil : MonoBehaviour
{
    /// <summary>
    /// Static and only added to, so running Init a second time, or listing a language twice, throws
    /// on the duplicate language key.
    /// </summary>
    private static Dictionary<LanguageName, Dictionary<string, string>> _languages = new Dictionary<LanguageName, Dictionary<string, string>>();

    [System.Serializable]
    public class LanguageNameObject
    {
        public TextAsset File;
        public LanguageName Language;
    }

    public TranslateUtil.LanguageNameObject[] TranslationXMLs;
    public static event DLanguageChanged ELanguageChanged;

    public enum TextStyleName { Regular, Title, AllCaps };
    public enum LanguageName { English, German, French, Dutch, Korean, Spanish, Chinese };
    public delegate void DLanguageChanged();

    /// <summary>
    /// GameSettings.Init must run first, because this reads GameSettings.Instance.Language and
    /// passes it back through SetCurrentLanguage.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < TranslationXMLs.Length; i++)
        {
            Dictionary<string, string> fileData = LoadFromText(TranslationXMLs[i].File.text);
            _languages.Add(TranslationXMLs[i].Language, fileData);
        }

        SetCurrentLanguage(GameSettings.Instance.Language);
    }

    /// <summary>
    /// Each entry element's first attribute is its key, and the element's inner XML is its text.
    /// When a key repeats, the first entry is kept and later ones are skipped.
    /// </summary>
    private Dictionary<string, string> LoadFromText(string text)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();

        XmlReader reader = XmlReader.Create(new StringReader(text));
        // ReadInnerXml leaves the reader on the node after the entry, which may be the next entry.
        while ((reader.NodeType == XmlNodeType.Element && reader.Name == "entry") || reader.Read())
        {
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "entry")
            {
                reader.MoveToAttribute(0);
                string key = reader.Value;

                if (!data.ContainsKey(key))
                {
                    reader.MoveToElement();
                    string entryText = reader.ReadInnerXml();
                    data.Add(key, entryText);
                }
            }
        }
        return data;
    }

    /// <summary>
    /// Persists the choice before raising the event, so handlers that call Translate already see
    /// the new language.
    /// </summary>
    public void SetCurrentLanguage(TranslateUtil.LanguageName language)
    {
        GameSettings.Instance.Language = language;

        if (ELanguageChanged != null)
        {
            ELanguageChanged();
        }
    }

    /// <summary>
    /// Tries the given language, then English, and finally returns the key itself. A language that
    /// was never loaded throws. A missing key with no English table loaded also throws, from the
    /// English indexer.
    /// </summary>
    private static string TranslateByLanguageName(string key, TranslateUtil.LanguageName language = TranslateUtil.LanguageName.English)
    {
        if (!_languages.ContainsKey(language))
        {
            throw new System.Exception("The language \"" + language.ToString() + "\" was not found.");
        }
        if (_languages[language].ContainsKey(key))
        {
            return _languages[language][key];
        }

        string content = string.Empty;
        if (_languages[LanguageName.English].TryGetValue(key, out content))
        {
            return content;
        }
        return key;
    }

    /// <summary>
    /// Placeholders are filled before unescaping and styling, so replacer text is also styled. For
    /// example, "{0} wins" with replacers {"team"} and AllCaps gives "TEAM WINS". before and after
    /// are added last, without styling.
    /// </summary>
    public static string Translate(string key, TranslateUtil.TextStyleName style = TranslateUtil.TextStyleName.Regular, string[] replacers = null, string before = null, string after = null)
    {
        string result = TranslateUtil.TranslateByLanguageName(key, GameSettings.Instance.Language);

        if (replacers != null)
        {
            result = string.Format(result, replacers);
        }

        result = result.Replace("\\n", System.Environment.NewLine);
        result = result.Replace("&amp;quot;", "\"");
        result = result.Replace("&lt;", "<");
        result = result.Replace("&gt;", ">");
        result = result.Replace("\\t", "\t");

        switch (style)
        {
            case TranslateUtil.TextStyleName.AllCaps:
                result = result.ToUpper();
                break;
            case TranslateUtil.TextStyleName.Title:
                result = TranslateUtil.Titlize(result);
                break;
            default:
                break;
        }

        if (before != null)
        {
            result = before + result;
        }
        if (after != null)
        {
            result += after;
        }

        return result;
    }

    /// <summary>
    /// Lowercases the input, then capitalises the first letter of each space-separated word.
    /// </summary>
    private static string Titlize(string toTitle)
    {
        if (string.IsNullOrEmpty(toTitle))
        {
            return string.Empty;
        }

        StringBuilder builder = new StringBuilder();
        string[] words = toTitle.ToLower().Split(new char[]
		{
			' '
		});
        // Every word is capitalized. Consecutive, leading or trailing spaces produce empty words,
        // which are kept as they are.
        if (words.Length > 1)
        {
            for (int i = 0; i < words.Length; i++)
            {
                if (words[i].Length > 0)
                {
                    builder.Append((words[i].Substring(0, 1)).ToUpper());
                    builder.Append(words[i].Substring(1, words[i].Length - 1).ToLower());
                }
                builder.Append(" ");
            }
            // Drops the space added after the last word.
            builder.Remove(builder.Length - 1, 1);
        }
        else
        {
            // With a single word, the first letter is upper-cased and the rest lower-cased.
            builder.Append((toTitle.Substring(0, 1)).ToUpper());
            builder.Append(toTitle.Substring(1, toTitle.Length - 1).ToLower());
        }
        return builder.ToString();
    }


    //Translation Check
    private void CheckMissingTranslations()
    {
        // Every language table must contain a "languagename" entry, or the lookups below throw.
        ClearMissingTranslationsTextFile();

        List<string> allLanguagesNames = new List<string>();
        foreach (LanguageName lang in _languages.Keys)
        {
            allLanguagesNames.Add(_languages[lang]["languagename"]);
        }

        // The first language that has a key starts that key's list with all other language names.
        // Each later language with the key removes its own name, so what is left is the languages
        // lacking it.
        Dictionary<string, List<string>> missingTranslations = new Dictionary<string, List<string>>();
        foreach (LanguageName lang in _languages.Keys)
        {
            foreach (string key in _languages[lang].Keys)
            {
                if (missingTranslations.ContainsKey(key))
                {
                    missingTranslations[key].Remove(_languages[lang]["languagename"]);
                }
                else
                {
                    List<string> missingLanguages = new List<string>(allLanguagesNames);
                    missingLanguages.Remove(_languages[lang]["languagename"]);
                    missingTranslations.Add(key, missingLanguages);
                }
            }
        }

        // Each line holds the English text, or the key if there is none, in quotes, then a tab,
        // then the missing languages, each followed by ", ". Keys that every language has are
        // skipped.
        using (StreamWriter file = new StreamWriter(@"/Users/jdoe/Pelverio2016/missingTranslations.txt", true))
        {
            foreach (string key in missingTranslations.Keys)
            {
                string allMissingLanguages = string.Empty;
                for (int i = 0; i < missingTranslations[key].Count; i++)
                {
                    allMissingLanguages += missingTranslations[key][i] + ", ";
                }
                string englishText = string.Empty;
                _languages[TranslateUtil.LanguageName.English].TryGetValue(key, out englishText);

                if (!string.IsNullOrEmpty(allMissingLanguages))
                    file.WriteLine(string.Format("\"{0}\"\t{1}", string.IsNullOrEmpty(englishText) ? key : englishText, allMissingLanguages));
            }
        }
    }

    /// <summary>
    /// Empties the report file, so the appending writer above starts from an empty file.
    /// </summary>
    private void ClearMissingTranslationsTextFile()
    {
        System.IO.File.WriteAllText(@"/Users/jdoe/Pelverio2016/missingTranslations.txt", string.Empty);
    }
}
