// Stand-in for Rewired.CustomController: a controller whose named axes the game sets; each axis feeds the action that
// the custom controller map of its kind gives it.
using System.Collections.Generic;

namespace Rewired
{
    public sealed class CustomController
    {
        private readonly Dictionary<string, int> map;

        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        internal CustomController(Dictionary<string, int> map)
        {
            this.map = map;
        }

        // An axis the map does not name is ignored.
        public void SetAxisValue(string name, float value)
        {
            if (map.ContainsKey(name))
            {
                values[name] = value;
            }
        }

        internal IEnumerable<KeyValuePair<int, float>> ActionValues()
        {
            foreach (KeyValuePair<string, float> value in values)
            {
                yield return new KeyValuePair<int, float>(map[value.Key], value.Value);
            }
        }
    }
}
