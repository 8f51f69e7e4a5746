// Stands in for the I2 Localization asset (I2.Loc.LocalizationManager, ScriptLocalization): keeps the
// current language and answers a term from its translation table, or with the term itself when the
// table has none.
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string sCurrentLanguage = "English";
        static string sCurrentLanguageCode = "en";
        static bool sChangeCultureInfo;

        /// <summary>Translations by language name, then term. Empty until a table is loaded.</summary>
        internal static readonly Dictionary<string, Dictionary<string, string>> Translations = new Dictionary<string, Dictionary<string, string>>();

        public static string CurrentLanguage
        {
            get { return sCurrentLanguage; }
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
            string language = overrideLanguage ?? sCurrentLanguage;
            Dictionary<string, string> table;
            string translation;
            if (Term != null && Translations.TryGetValue(language, out table) && table.TryGetValue(Term, out translation))
                return translation;
            return Term;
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
