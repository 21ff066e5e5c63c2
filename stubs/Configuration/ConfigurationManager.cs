// Stand-in for the settings store of the maker's Enterprise.Configuration library: one JSON file in the product folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Enterprise.Common.Helpers;
using Enterprise.Configuration.Subsets.Logging;
using Enterprise.Configuration.Subsets.Miscellaneous;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Configuration
{
    public sealed class ConfigurationManager : IConfigurationManager
    {
        private const string SettingsFileName = "settings.json";
        private static readonly JsonSerializerOptions SerializerOptions = new JsonSerializerOptions { WriteIndented = true };

        private readonly string _settingsFilePath = Path.Combine(PathHelper.GetExecutingAssemblyDirectoryName(), SettingsFileName);

        public T Load<T>()
        {
            return (T)(object)LoadSettings();
        }

        public void Modify<T>(Action<T> modification)
        {
            Settings settings = LoadSettings();
            modification((T)(object)settings);
            Save(settings);
        }

        private Settings LoadSettings()
        {
            Settings settings = File.Exists(_settingsFilePath)
                ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(_settingsFilePath))
                : new Settings();
            if (settings.InstallationIdentifier == Guid.Empty)
            {
                settings.InstallationIdentifier = Guid.NewGuid();
                Save(settings);
            }
            return settings;
        }

        private void Save(Settings settings)
        {
            File.WriteAllText(_settingsFilePath, JsonSerializer.Serialize(settings, SerializerOptions));
        }

        private sealed class Settings : IDebuggingSettings, ILoggerSettingsSubset2, IInstallationIdentitySubset
        {
            public bool IsDebugModeEnabled { get; set; }

            public bool IsSafeScanModeEnabled { get; set; }

            public bool IsAllComplianceCategoriesShouldBeUsed { get; set; }

            public bool IsAntiPhishingSilentDetectEnabled { get; set; }

            public ICollection<string> MaximumLoggingEnabledComponents { get; set; } = new List<string>();

            public Guid InstallationIdentifier { get; set; }
        }
    }
}
