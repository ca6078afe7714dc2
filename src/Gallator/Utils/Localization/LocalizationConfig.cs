/*
 * Keeps the locale entries read from a LocaleConfigContainer, keyed by SystemLanguage, and answers
 * lookups by language or by id string. UpdateData replaces the whole set, and the lookup methods
 * return null, an empty string or false when a language or id is not present.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Gallator.Utils.Localization
{
    /// <summary>
    /// Works with language config. Only for internal use by <see cref="LocalizationManager"/>
    /// </summary>
    internal class LocalizationConfig
    {
        /// <summary>
        /// One entry per language: a config that lists the same language twice makes Dictionary.Add
        /// throw inside UpdateData, after the clear, so only the entries added before the duplicate
        /// remain.
        /// </summary>
        private Dictionary<SystemLanguage, LocaleObject> mData;

        public LocalizationConfig()
        {
            mData = new Dictionary<SystemLanguage, LocaleObject>();
        }

        public IEnumerable<LocaleObject> allData
        {
            get
            {
                foreach (var pair in mData)
                {
                    yield return pair.Value;
                }
            }
        }

        public void UpdateData(LocaleConfigContainer data)
        {
            // A null container leaves the current data unchanged.
            if (data == null)
                return;

            mData.Clear();

            List<LocaleObject> all = data.GetLocales();

            foreach (LocaleObject locale in all)
            {
                mData.Add(locale.language, locale);
            }
        }

        /// <summary>
        /// Gets id. id is main unique key which is used to determine concrete locale, e.g. "nl-be", "en"
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public string GetLocaleID(SystemLanguage lang)
        {
            LocaleObject foundData = GetLocaleObject(lang);
            return (foundData != null) ? foundData.id : string.Empty;
        }

        public LocaleObject GetLocaleByID(string id)
        {
            // Linear scan; if several entries share an id, whichever is enumerated first is
            // returned.
            foreach (var pair in mData)
            {
                if (pair.Value.id == id)
                {
                    return pair.Value;
                }
            }

            return null;
        }

        public LocaleObject GetLocaleObject(SystemLanguage lang)
        {
            LocaleObject locale = null;
            mData.TryGetValue(lang, out locale);
            return locale;
        }

        public bool IsLangEnabled(SystemLanguage lang)
        {
            LocaleObject foundData = GetLocaleObject(lang);

            // Enabled needs an existing entry that passes isValid (id, icon name and a known
            // language) and whose active flag parsed as true.
            return foundData != null && foundData.isValid && foundData.isEnabled;
        }
    }
}
