/*
 * Keeps a static list of settings paired with their sections and moves them to and from
 * settings.ini under Unity's persistentDataPath. Load first forces SettingsController's static
 * constructor to run, then has each registered setting read itself. Commit writes every setting
 * when writeAll is set, and otherwise only those reporting IsDirty.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace StrikeCore
{
    public static class Settings
    {
        static readonly List<KeyValuePair<SectionKey, IGameSetting>> settings = new List<KeyValuePair<SectionKey, IGameSetting>>();

        static string FilePath => Path.Combine(Application.persistentDataPath, "settings.ini");

        public static void RegisterSetting(SectionKey section, IGameSetting setting)
        {
            // Duplicates are kept, and settings are read and written in registration order.
            settings.Add(new KeyValuePair<SectionKey, IGameSetting>(section, setting));
        }

        public static void Load()
        {
            RuntimeHelpers.RunClassConstructor(typeof(SettingsController).TypeHandle);
            INIParser parser = new INIParser();
            parser.Open(FilePath);
            foreach (KeyValuePair<SectionKey, IGameSetting> entry in settings)
            {
                entry.Value.ReadIni(parser, SectionName(entry.Key));
            }
            parser.Close();
        }

        public static void Commit(bool writeAll)
        {
            INIParser parser = new INIParser();
            parser.Open(FilePath);
            foreach (KeyValuePair<SectionKey, IGameSetting> entry in settings)
            {
                if (writeAll || entry.Value.IsDirty)
                {
                    entry.Value.WriteIni(parser, SectionName(entry.Key));
                }
            }
            parser.Close();
        }

        static string SectionName(SectionKey section)
        {
            // SectionKey.Game becomes the INI section game.
            return section.ToString().ToLowerInvariant();
        }
    }
}
