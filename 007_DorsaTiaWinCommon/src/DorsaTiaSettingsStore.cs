using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DorsaTia.AppBase;
using DorsaTia.Win.Common.Engine;

namespace DorsaTia.Win.Common
{
    /// <summary>
    /// The built-in settings given to DorsaTiaSettingsDesktop.SetBuiltInSettings: named values read
    /// from an XML file at construction and written back by Save. A value never set reads as
    /// false, 0 or null, except the model's defaults below (Logic.MVC.Constants).
    /// </summary>
    public class DorsaTiaSettingsStore : DorsaTiaSettings, IDorsaTiaSettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>
        {
            { nameof(WindowMode), bool.TrueString }, { nameof(ShortcutsHelpExpanded), bool.TrueString },
            { nameof(HistoryRecording), bool.TrueString }, { nameof(ClipboardAutoMonitoring), bool.TrueString },
        };
        private readonly string filePath;

        /// <summary>
        /// Uses Settings.xml in the desktop data folder.
        /// </summary>
        public DorsaTiaSettingsStore()
            : this(Path.Combine(new FileManager().DesktopDataFolder, "Settings.xml"))
        {
        }

        public DorsaTiaSettingsStore(string filePath)
        {
            this.filePath = filePath;
            if (File.Exists(filePath))
            {
                foreach (var element in XElement.Load(filePath).Elements())
                {
                    this.values[(string)element.Attribute("name")] = element.Value;
                }
            }
        }

        public string AnonymousClientId { get { return this.GetString(nameof(AnonymousClientId)); } set { this.SetString(nameof(AnonymousClientId), value); } }
        public bool StayOnTop { get { return this.GetBoolean(nameof(StayOnTop)); } set { this.SetBoolean(nameof(StayOnTop), value); } }
        public bool WindowMode { get { return this.GetBoolean(nameof(WindowMode)); } set { this.SetBoolean(nameof(WindowMode), value); } }
        public bool MiniView { get { return this.GetBoolean(nameof(MiniView)); } set { this.SetBoolean(nameof(MiniView), value); } }
        public bool ShortcutsHelpExpanded { get { return this.GetBoolean(nameof(ShortcutsHelpExpanded)); } set { this.SetBoolean(nameof(ShortcutsHelpExpanded), value); } }
        public bool HistoryRecording { get { return this.GetBoolean(nameof(HistoryRecording)); } set { this.SetBoolean(nameof(HistoryRecording), value); } }
        public bool ClipboardAutoMonitoring { get { return this.GetBoolean(nameof(ClipboardAutoMonitoring)); } set { this.SetBoolean(nameof(ClipboardAutoMonitoring), value); } }
        public bool ShowIntro { get { return this.GetBoolean(nameof(ShowIntro)); } set { this.SetBoolean(nameof(ShowIntro), value); } }
        public bool ShowToolTips { get { return this.GetBoolean(nameof(ShowToolTips)); } set { this.SetBoolean(nameof(ShowToolTips), value); } }
        public bool ShowSnapLimitationWarning { get { return this.GetBoolean(nameof(ShowSnapLimitationWarning)); } set { this.SetBoolean(nameof(ShowSnapLimitationWarning), value); } }
        public double View3DSceneRotation { get { return this.GetDouble(nameof(View3DSceneRotation)); } set { this.SetDouble(nameof(View3DSceneRotation), value); } }
        public bool EnableDoubleAlt { get { return this.GetBoolean(nameof(EnableDoubleAlt)); } set { this.SetBoolean(nameof(EnableDoubleAlt), value); } }
        public bool EnableDoubleCtrl { get { return this.GetBoolean(nameof(EnableDoubleCtrl)); } set { this.SetBoolean(nameof(EnableDoubleCtrl), value); } }
        public bool EnableDoubleShift { get { return this.GetBoolean(nameof(EnableDoubleShift)); } set { this.SetBoolean(nameof(EnableDoubleShift), value); } }
        public bool EnableCtrlCLong { get { return this.GetBoolean(nameof(EnableCtrlCLong)); } set { this.SetBoolean(nameof(EnableCtrlCLong), value); } }
        public double Left { get { return this.GetDouble(nameof(Left)); } set { this.SetDouble(nameof(Left), value); } }
        public double Top { get { return this.GetDouble(nameof(Top)); } set { this.SetDouble(nameof(Top), value); } }
        public double Width { get { return this.GetDouble(nameof(Width)); } set { this.SetDouble(nameof(Width), value); } }
        public double Height { get { return this.GetDouble(nameof(Height)); } set { this.SetDouble(nameof(Height), value); } }
        public string DimensionMode { get { return this.GetString(nameof(DimensionMode)); } set { this.SetString(nameof(DimensionMode), value); } }

        public override bool GetBoolean(string settingName)
        {
            return this.GetString(settingName) == bool.TrueString;
        }

        public override void SetBoolean(string settingName, bool settingValue)
        {
            this.SetString(settingName, settingValue.ToString());
        }

        public override string GetString(string settingName)
        {
            string value;
            return this.values.TryGetValue(settingName, out value) ? value : null;
        }

        /// <summary>
        /// A null value removes the setting.
        /// </summary>
        public override void SetString(string settingName, string settingValue)
        {
            if (settingValue == null)
            {
                this.values.Remove(settingName);
            }
            else
            {
                this.values[settingName] = settingValue;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.filePath));
            new XElement("settings", this.values.Select(v => new XElement("setting", new XAttribute("name", v.Key), v.Value))).Save(this.filePath);
        }

        private double GetDouble(string settingName)
        {
            var value = this.GetString(settingName);
            return value == null ? 0 : double.Parse(value, CultureInfo.InvariantCulture);
        }

        private void SetDouble(string settingName, double settingValue)
        {
            this.SetString(settingName, settingValue.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
