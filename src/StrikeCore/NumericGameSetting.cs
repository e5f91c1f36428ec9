/*
 * A bounded numeric setting that keeps its current, default and last-saved values, and leaves
 * reading, writing and adding for the concrete type to subclasses. Increment and Decrement move
 * the value by one and clamp it to the range from the minimum to MaxValue. ReadIni loads and
 * clamps the stored value, and writes the default back when the key is absent. WriteIni saves the
 * current value. Both record the saved value, so IsDirty reports only changes made since the last
 * read or write.
 */
using System;
using System.Globalization;

namespace StrikeCore
{
    public abstract class NumericGameSetting<T> : GameSetting where T : struct, IComparable<T>, IConvertible
    {
        readonly T minValue;
        T value;
        T lastSaved;

        protected NumericGameSetting(SectionKey? section, string id, T defaultValue, T minValue, T maxValue) : base(section, id)
        {
            DefaultValue = defaultValue;
            this.minValue = minValue;
            MaxValue = maxValue;
            value = defaultValue;
            lastSaved = defaultValue;
        }

        /// <summary>
        /// The setter stores the value as given, without clamping.
        /// </summary>
        public T CurrentValue { get => value; set => this.value = value; }
        public T DefaultValue { get; }
        public T MaxValue { get; set; }
        public bool IsPresetValue => value.CompareTo(DefaultValue) == 0;
        /// <summary>
        /// The value is read as a percent or as milliseconds: 75 gives 0.75, and 1500 gives 1.5
        /// seconds.
        /// </summary>
        public float GetFloatPercent => value.ToSingle(CultureInfo.InvariantCulture) / 100f;
        public float GetFloatSecond => value.ToSingle(CultureInfo.InvariantCulture) / 1000f;

        public override bool IsDirty => value.CompareTo(lastSaved) != 0;

        public void Increment()
        {
            // At or above MaxValue, which can happen after MaxValue is lowered, the value becomes
            // MaxValue instead of rising.
            value = value.CompareTo(MaxValue) < 0 ? Clamp(Add(value, 1)) : MaxValue;
        }

        public void Decrement()
        {
            value = value.CompareTo(minValue) > 0 ? Clamp(Add(value, -1)) : minValue;
        }

        public override void Reset()
        {
            value = DefaultValue;
        }

        public override void WriteIni(INIParser parser, string section)
        {
            Write(parser, section, value);
            lastSaved = value;
        }

        public override bool ReadIni(INIParser parser, string section)
        {
            value = Clamp(Read(parser, section, DefaultValue));
            lastSaved = value;
            if (!parser.IsKeyExists(section, id))
            {
                Write(parser, section, DefaultValue);
            }
            return true;
        }

        protected abstract T Read(INIParser parser, string section, T defaultValue);
        protected abstract void Write(INIParser parser, string section, T value);
        protected abstract T Add(T value, int amount);

        T Clamp(T value)
        {
            return value.CompareTo(minValue) < 0 ? minValue : value.CompareTo(MaxValue) > 0 ? MaxValue : value;
        }
    }
}
