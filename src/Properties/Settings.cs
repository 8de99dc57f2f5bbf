/*
 * Keeps per-user values across runs on top of ApplicationSettingsBase. Each property reads and
 * writes the base indexer under a key equal to its own name, and returns the attribute's string,
 * parsed to its type, until a value is saved. CaptureWindowViewModel restores its bounds from
 * Default when constructed and saves them when its window closes.
 */
using System.Configuration;

namespace Gifster.Properties
{
    /// <summary>
    /// User settings, written by hand in the form the settings designer generates.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized makes access to the values thread-safe and hands back the same object,
        /// which the cast relies on.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The indexer key must stay equal to the property name, or the lookup fails; the unboxing
        /// cast needs the stored value to be exactly an int.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5")]
        public int Fps { get { return (int)this["Fps"]; } set { this["Fps"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double Scale { get { return (double)this["Scale"]; } set { this["Scale"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OutputFolder { get { return (string)this["OutputFolder"]; } set { this["OutputFolder"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CaptureMouseCursor { get { return (bool)this["CaptureMouseCursor"]; } set { this["CaptureMouseCursor"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CaptureThumb { get { return (bool)this["CaptureThumb"]; } set { this["CaptureThumb"] = value; } }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double MainLeft { get { return (double)this["MainLeft"]; } set { this["MainLeft"] = value; } }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double MainTop { get { return (double)this["MainTop"]; } set { this["MainTop"] = value; } }

        /// <summary>
        /// With these defaults the capture window opens at 400,100 with size 400 by 300, beside the
        /// main window at 100,100.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("400")]
        public double CaptureLeft { get { return (double)this["CaptureLeft"]; } set { this["CaptureLeft"] = value; } }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double CaptureTop { get { return (double)this["CaptureTop"]; } set { this["CaptureTop"] = value; } }

        [UserScopedSetting, DefaultSettingValue("400")]
        public double CaptureWidth { get { return (double)this["CaptureWidth"]; } set { this["CaptureWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("300")]
        public double CaptureHeight { get { return (double)this["CaptureHeight"]; } set { this["CaptureHeight"] = value; } }
    }
}
