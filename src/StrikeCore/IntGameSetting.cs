/*
 * An integer setting built on the numeric base with a minimum and a maximum. It supplies reading
 * and writing of the INI value under its id, plus addition for stepping. It converts explicitly to
 * int, or to a ControllerType.
 */
namespace StrikeCore
{
    public class IntGameSetting : NumericGameSetting<int>
    {
        public IntGameSetting(SectionKey? section, string id, int defaultValue, int minValue, int maxValue) : base(section, id, defaultValue, minValue, maxValue)
        {
        }

        public static explicit operator int(IntGameSetting setting)
        {
            return setting.CurrentValue;
        }

        /// <summary>
        /// Casts the raw value, so 3 gives GHL; values outside 0 to 3 give unnamed ControllerType
        /// values.
        /// </summary>
        public ControllerType GetControllerType => (ControllerType)CurrentValue;

        protected override int Read(INIParser parser, string section, int defaultValue)
        {
            return parser.ReadValue(section, id, defaultValue);
        }

        protected override void Write(INIParser parser, string section, int value)
        {
            parser.WriteValue(section, id, value);
        }

        protected override int Add(int value, int amount)
        {
            // Plain addition, with no range check in this method.
            return value + amount;
        }
    }
}
