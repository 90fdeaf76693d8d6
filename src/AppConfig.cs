/*
 * Holds the application's shared configuration as static state that Initialize fills in one pass.
 * It builds the text tables and keeps the settings store, the controller profile and the
 * configuration types. It then settles the interface language and derives the device profile and
 * connection settings from the profile. Every property only returns what Initialize stored, so
 * each reads null until it has run, and ConfigDirectory and CreateDeviceProfile also need
 * Initialize first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Core.Modelo;

namespace Holders
{
    public static class AppConfig
    {
        public static string AppTitle;
        public static int SettingsVersion;
        public static string ConfigFileName;
        public static string BaseDirectory;
        private static ControllerProfileBase profile;
        private static DeviceProfile deviceProfile;
        private static ConnectionSettings connectionSettings;
        private static ApplicationSettingsBase settings;
        private static Type[] configurationTypes;
        private static TextTables tables;

        internal static TextTables Tables
        {
            get { return tables; }
        }

        public static SecurityProtocolType SecurityProtocol
        {
            get { return (SecurityProtocolType)KeyFactory.GetValue(5580); }
        }

        public static string ConfigDirectory
        {
            get
            {
                // The base is a special folder chosen by a KeyFactory value, with Profile.Path
                // added below it; before Initialize sets the profile this throws
                // NullReferenceException.
                return Path.Combine(Environment.GetFolderPath(
                    (Environment.SpecialFolder)KeyFactory.GetValue(5584)), Profile.Path);
            }
        }

        public static ApplicationSettingsBase Settings
        {
            get { return settings; }
        }

        public static ControllerProfileBase Profile
        {
            get { return profile; }
        }

        public static DeviceProfile DeviceProfile
        {
            get { return deviceProfile; }
        }

        public static ConnectionSettings ConnectionSettings
        {
            get { return connectionSettings; }
        }

        public static DeviceProfile CreateDeviceProfile(string genericFile)
        {
            // ToList copies the stored types, so the three added controller types never pile up
            // across calls; before Initialize the array is null and ToList throws
            // ArgumentNullException.
            List<Type> list = Enumerable.ToList(configurationTypes);
            list.Add(typeof(ControlMIDI));
            list.Add(typeof(ControlTeclado));
            list.Add(typeof(ControlXBox));
            return new DeviceProfile(genericFile, typeof(Configuraciones), list.ToArray());
        }

        public static void Initialize(ApplicationSettingsBase applicationSettingsBase, ControllerProfileBase controllerProfile, Type[] configTypes)
        {
            Dictionary<TextTableKey, ITextTable> tablesByKey =
                new Dictionary<TextTableKey, ITextTable>();
            // Both tables sit under keys taken from KeyFactory, and Dictionary.Add throws if the
            // two keys are equal.
            tablesByKey.Add(
                (TextTableKey)KeyFactory.GetValue(5588),
                new CatalogTexts());
            tablesByKey.Add(
                (TextTableKey)KeyFactory.GetValue(5592),
                new TableTexts());
            tables = new TextTables(tablesByKey);
            settings = applicationSettingsBase;
            profile = controllerProfile;
            configurationTypes = configTypes;
            string language = Convert.ToString(Settings[Messages.GetString(14178)]);
            // With no saved language, the upper-cased two-letter code of the current UI culture is
            // matched against one known code. A match keeps that code, any other culture gets the
            // second text, and saving the choice lets later runs skip this step.
            if (string.IsNullOrEmpty(language))
            {
                language = string.Equals(
                    CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpper(),
                    Messages.GetString(14199))
                    ? Messages.GetString(14199)
                    : Messages.GetString(14204);
                Settings[Messages.GetString(14178)] = language;
                Settings.Save();
            }

            TextTables.Load(language);
            // Runs after TextTables.Load, and ConfigDirectory relies on the profile assigned
            // above.
            deviceProfile = CreateDeviceProfile(Path.Combine(ConfigDirectory, Messages.GetString(14209)));
            connectionSettings = new ConnectionSettings(
                controllerProfile.Host,
                controllerProfile.Address,
                controllerProfile.UserName,
                ConfigDirectory);
        }
    }
}
