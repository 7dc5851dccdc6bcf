/*
 * Localizes strings for the current thread from an embedded resource set chosen by the user's
 * stored language mode. Reset must run before any other member, since it sets the language and
 * builds the resource manager that Transform and Format read. Flush and SwitchToAlternateLanguage
 * save the new mode and call Reset, and each does nothing when its language is already active.
 * Format reverses Transform through KeyFilter.
 */
#pragma warning disable
using System;
using System.Collections;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;

namespace valtara.Business.LocalizedString
{
    // Localization manager
    internal sealed partial class LanguageManager : ITextFormatter
    {
        private string currentLanguage;
        private ResourceManager resourceManager;

        public LanguageManager()
        {
        }

        // Applies the stored language setting
        public void Reset()
        {
            int languageMode = ServiceLocator2.GetLogger().GetCurrentUser().LanguageMode;
            // Mode 0 picks the first culture name and every other mode picks the second.
            currentLanguage = (languageMode == 0)
                ? StringTable.bti(-2033469034)
                : StringTable.bti(-2033469025);

            // Only the calling thread's cultures change; other threads keep theirs.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(currentLanguage);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(currentLanguage);

            // The resource base name is this namespace, a separator string and the culture name.
            resourceManager = new ResourceManager(
                typeof(LanguageManager).Namespace + StringTable.bti(-2033476037) + currentLanguage,
                System.Reflection.Assembly.GetExecutingAssembly());
        }

        public string Transform(string key)
        {
            if (key == null) return string.Empty;
            string value = resourceManager.GetString(key);
            // A key with no resource comes back as itself, so a missing entry shows the raw key.
            if (value == null) return key;
            return value;
        }

        // Reverse lookup: given a translated string, find the key
        public string Format(string value)
        {
            KeyFilter filter = new KeyFilter();
            filter.searchValue = value;
            if (filter.searchValue == null) return string.Empty;
            // Searches the resource set for the current culture and returns the first entry whose
            // value equals the input.
            var entry = resourceManager.GetResourceSet(Thread.CurrentThread.CurrentCulture, true, true)
                .OfType<DictionaryEntry>()
                .FirstOrDefault(filter.iie);
            // DictionaryEntry is a struct, so no match yields a default entry with a null key, and
            // the input string is returned.
            if (entry.Key == null) return filter.searchValue;
            return entry.Key.ToString();
        }

        public void Flush()
        {
            if (!currentLanguage.Equals(StringTable.bti(-2033469034)))
            {
                SaveLanguageSetting(StringTable.bti(-2033469046),
                    StringTable.bti(-2033469034));
                Reset();
            }
        }

        public void SwitchToAlternateLanguage()
        {
            if (!currentLanguage.Equals(StringTable.bti(-2033469025)))
            {
                SaveLanguageSetting(StringTable.bti(-2033469046),
                    StringTable.bti(-2033469025));
                Reset();
            }
        }

        private void SaveLanguageSetting(string key, string value)
        {
            IUserProfileService dataStore = ServiceLocator2.GetLogger();
            // The key argument is not used; the first culture name saves as 0 and any other value
            // as 1, matching the mapping in Reset.
            int val = value == StringTable.bti(-2033469034) ? 0 : 1;
            dataStore.SaveLanguageMode(val);
        }

        private sealed partial class KeyFilter
        {
            public string searchValue;

            public KeyFilter()
            {
            }

            public bool iie(DictionaryEntry entry)
            {
                // Equals compares against the entry value as an object, so only equal strings
                // match.
                return searchValue.Equals(entry.Value);
            }
        }
    }
}
