using System;
using System.Globalization;
using System.Windows;

namespace Resource.Utilities
{
    /// <summary>
    /// The program's language: the strings of the chosen language are a resource dictionary merged
    /// into the application's resources, replacing the one of the language before.
    /// </summary>
    public class LanguageSwitchTool
    {
        private const string DefaultLanguage = "en-US";

        private static readonly LanguageSwitchTool _instance = new LanguageSwitchTool();

        private ResourceDictionary _languageDictionary;

        private LanguageSwitchTool()
        {
        }

        public static LanguageSwitchTool Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The languages the program ships, one per dictionary under src/Language.
        /// </summary>
        public readonly LanguageModel[] languageList =
        {
            new LanguageModel { LIndex = 0, LKey = DefaultLanguage, LName = "English" }
        };

        /// <summary>
        /// The culture name of the language in use, e.g. "en-US".
        /// </summary>
        public string Culture { get; private set; }

        /// <summary>
        /// Switches to the language named by key (a culture name); an empty key takes English.
        /// </summary>
        public void SetLanguage(string key)
        {
            if (string.IsNullOrEmpty(key))
                key = DefaultLanguage;
            ResourceDictionary dictionary = new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Resource.Utilities;component/src/Language/" + key + ".xaml")
            };
            if (_languageDictionary != null)
                Application.Current.Resources.MergedDictionaries.Remove(_languageDictionary);
            Application.Current.Resources.MergedDictionaries.Add(dictionary);
            _languageDictionary = dictionary;
            Culture = key;
            CultureInfo.CurrentUICulture = new CultureInfo(key);
        }

        /// <summary>
        /// The two-letter name of the language in use, e.g. "ja" for "ja-JP".
        /// </summary>
        public string GetCurrentCultureName()
        {
            return new CultureInfo(Culture).TwoLetterISOLanguageName;
        }

        /// <summary>
        /// The language in use, as far as the program tells languages apart.
        /// </summary>
        public LanguageType GetLanguageType()
        {
            switch (Culture)
            {
                case "zh-CN":
                    return LanguageType.Chinese;
                case "zh-TW":
                    return LanguageType.Taiwanese;
                default:
                    return LanguageType.Other;
            }
        }
    }

    /// <summary>
    /// The languages the program treats apart (Chinese texts join names with another comma).
    /// </summary>
    public enum LanguageType
    {
        Other,
        Chinese,
        Taiwanese
    }
}
