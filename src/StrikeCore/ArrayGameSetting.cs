/*
 * A setting holding an array, stored in the INI as one comma-separated value. ReadIni parses each
 * item with the invariant culture, and WriteIni saves the joined text. IsDirty compares the joined
 * current value with the last text read or saved. Both the constructor and Reset copy the
 * defaults, so edits to the current array never change them.
 */
using System;
using System.Globalization;
using System.Linq;

namespace StrikeCore
{
    public class ArrayGameSetting<T> : GameSetting where T : IConvertible
    {
        readonly T[] defaultValue;
        T[] value;
        string lastSaved;

        public ArrayGameSetting(SectionKey? section, string id, T[] defaultValue) : base(section, id)
        {
            this.defaultValue = defaultValue;
            // Cloned so that changing elements of CurrentValue leaves the defaults intact.
            value = (T[])defaultValue.Clone();
            lastSaved = Join(value);
        }

        public T[] CurrentValue => value;

        /// <summary>
        /// Compares text, so an element changed in place through CurrentValue, or a Reset, counts
        /// as dirty.
        /// </summary>
        public override bool IsDirty => Join(value) != lastSaved;

        public override void Reset()
        {
            value = (T[])defaultValue.Clone();
        }

        public override void WriteIni(INIParser parser, string section)
        {
            lastSaved = Join(value);
            parser.WriteValue(section, id, lastSaved);
        }

        public override bool ReadIni(INIParser parser, string section)
        {
            string text = parser.ReadValue(section, id, Join(defaultValue));
            // An empty value gives an empty array; "1, 2" gives {1, 2} after trimming; an item
            // that fails to convert throws.
            value = text.Length == 0 ? new T[0] : text.Split(',').Select(item => (T)Convert.ChangeType(item.Trim(), typeof(T), CultureInfo.InvariantCulture)).ToArray();
            lastSaved = Join(value);
            // A missing key gets the default written, so the file lists it from then on.
            if (!parser.IsKeyExists(section, id))
            {
                parser.WriteValue(section, id, Join(defaultValue));
            }
            return true;
        }

        static string Join(T[] items)
        {
            return string.Join(",", items.Select(item => item.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
