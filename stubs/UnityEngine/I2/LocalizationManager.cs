// Stands in for the I2 Localization asset (I2.Loc.LocalizationManager, ScriptLocalization): keeps the
// current language and answers a term from the app's term file, Resources/I2Languages.csv (copied from
// src/Resources): a header "Key,English,French,...", then one term a line with its text in each
// language. A term with no text in the current language falls back to its English text, then to the
// term itself.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string sCurrentLanguage = "English";
        static string sCurrentLanguageCode = "en";
        static bool sChangeCultureInfo;

        const string FallbackLanguage = "English";

        /// <summary>Translations by language name, then term; read from the term file on first use.</summary>
        static Dictionary<string, Dictionary<string, string>> sTranslations;

        internal static string TermFile { get { return Path.Combine(UnityEngine.AssetLoader.Folder, "I2Languages.csv"); } }

        public static string CurrentLanguage
        {
            get { return sCurrentLanguage; }
            // The language code stays the old one here, so setting a name alone leaves the culture
            // as it was. I2 looks up the code of the named language and passes that on.
            set { SetLanguageAndCode(value, sCurrentLanguageCode, true, false); }
        }

        /// <summary>
        /// Switches language; the culture follows the code when culture changes are enabled.
        /// Nothing is remembered between runs here.
        /// </summary>
        public static void SetLanguageAndCode(string LanguageName, string LanguageCode, bool RememberLanguage = true, bool Force = false)
        {
            if (!Force && sCurrentLanguage == LanguageName && sCurrentLanguageCode == LanguageCode)
                return;
            sCurrentLanguage = LanguageName;
            sCurrentLanguageCode = LanguageCode;
            // On a change of language, I2 also re-localizes every Localize component and raises
            // its OnLocalizeEvent. This stub does neither: it only stores the name and the code
            // and, when enabled, the culture.
            if (sChangeCultureInfo)
                ApplyCulture();
        }

        public static void EnableChangingCultureInfo(bool bEnable)
        {
            sChangeCultureInfo = bEnable;
            if (bEnable)
                ApplyCulture();
        }

        static void ApplyCulture()
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(sCurrentLanguageCode);
            }
            catch (CultureNotFoundException)
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            }
        }

        public static string GetTranslation(string Term, string overrideLanguage = null)
        {
            if (Term == null)
                return null;
            string translation;
            if (TryGetText(overrideLanguage ?? sCurrentLanguage, Term, out translation) || TryGetText(FallbackLanguage, Term, out translation))
                return translation;
            return Term;
        }

        static bool TryGetText(string language, string term, out string text)
        {
            Dictionary<string, string> table;
            text = null;
            return Translations.TryGetValue(language, out table) && table.TryGetValue(term, out text);
        }

        static Dictionary<string, Dictionary<string, string>> Translations
        {
            get
            {
                if (sTranslations == null)
                    sTranslations = File.Exists(TermFile) ? ReadTermFile(File.ReadAllText(TermFile)) : new Dictionary<string, Dictionary<string, string>>();
                return sTranslations;
            }
        }

        /// <summary>The term table of a term file's text; empty cells are left out.</summary>
        internal static Dictionary<string, Dictionary<string, string>> ReadTermFile(string text)
        {
            Dictionary<string, Dictionary<string, string>> translations = new Dictionary<string, Dictionary<string, string>>();
            List<List<string>> rows = ReadCsv(text);
            if (rows.Count == 0)
                return translations;
            List<string> languages = rows[0];
            for (int column = 1; column < languages.Count; column++)
                translations[languages[column]] = new Dictionary<string, string>();
            for (int row = 1; row < rows.Count; row++)
            {
                List<string> cells = rows[row];
                if (cells[0].Length == 0)
                    continue;
                for (int column = 1; column < cells.Count && column < languages.Count; column++)
                {
                    if (cells[column].Length > 0)
                        translations[languages[column]][cells[0]] = cells[column];
                }
            }
            return translations;
        }

        /// <summary>Comma-separated cells; a cell in double quotes may hold commas, line breaks and doubled quotes.</summary>
        static List<List<string>> ReadCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"')
                        cell.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        cell.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (ch == '"')
                    quoted = true;
                else if (ch == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (ch == '\n')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                    if (row.Count > 1 || row[0].Length > 0)
                        rows.Add(row);
                    row = new List<string>();
                }
                else if (ch != '\r')
                    cell.Append(ch);
            }
            row.Add(cell.ToString());
            if (row.Count > 1 || row[0].Length > 0)
                rows.Add(row);
            return rows;
        }

        public static string GetTermTranslation(string Term) { return GetTranslation(Term); }

        internal static void Reset()
        {
            sCurrentLanguage = "English";
            sCurrentLanguageCode = "en";
            sChangeCultureInfo = false;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term) { return LocalizationManager.GetTermTranslation(Term); }
    }
}
