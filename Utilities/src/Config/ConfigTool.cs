using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Utilities.AppTool;

namespace Utilities.Config
{
    public enum CRootKey
    {
        SystemConfig_CommonSetting,
        Recover
    }

    public enum CSecondNodeKey
    {
        LanguageSetting_default,
        CommonSetting_Disclaimer,
        CommonSetting_ExportLocationFolder,
        FileSaveFormat_Message,
        FileSaveFormat_Calendar,
        FileSaveFormat_Contact,
        FileSaveFormat_Calllog,
        FileSaveFormat_Whatsapp,
        FileSaveFormat_Line,
        FileSaveFormat_Wifi,
        Update_SkipVersion,
        SwitchFunctionAlertShow,
        WhatsAppPDFTipsShow
    }

    /// <summary>
    /// The program's settings, kept in an XML file: one element per root key, holding one element
    /// per second key with the value as its text.
    /// </summary>
    public class ConfigTool
    {
        private static readonly Lazy<ConfigTool> _instance = new Lazy<ConfigTool>(() => new ConfigTool(Path.Combine(ApplicationTool.GetAPPDATAPath(), "Config.xml")));

        private readonly string _path;
        private readonly XElement _config;

        /// <summary>
        /// Reads the settings from the file at path; a missing file means no setting is set yet.
        /// </summary>
        public ConfigTool(string path)
        {
            _path = path;
            _config = File.Exists(path) ? XElement.Load(path) : new XElement("Config");
        }

        /// <summary>
        /// The settings in the program's AppData folder.
        /// </summary>
        public static ConfigTool Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Whether the main window relays its window messages as FlashEvent.
        /// </summary>
        public bool IsSendWindowHookMsg { get; set; } = true;

        /// <summary>
        /// Whether a licence is activated: false until the licence check verifies one.
        /// </summary>
        public bool IsActivated { get; set; }

        /// <summary>
        /// The value stored under the two keys, or default(T) when none is.
        /// </summary>
        public T GetValueOfSecondNode<T>(CRootKey rootKey, CSecondNodeKey secondKey)
        {
            lock (_config)
            {
                string text = _config.Element(rootKey.ToString())?.Element(secondKey.ToString())?.Value;
                if (string.IsNullOrEmpty(text))
                    return default;
                return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Stores the value under the two keys; saveNow writes every setting to the file.
        /// </summary>
        public void SetValueOfSecondNode(CRootKey rootKey, CSecondNodeKey secondKey, object value, bool saveNow)
        {
            lock (_config)
            {
                XElement root = _config.Element(rootKey.ToString());
                if (root == null)
                {
                    root = new XElement(rootKey.ToString());
                    _config.Add(root);
                }
                root.SetElementValue(secondKey.ToString(), Convert.ToString(value, CultureInfo.InvariantCulture));
                if (saveNow)
                    _config.Save(_path);
            }
        }
    }
}
