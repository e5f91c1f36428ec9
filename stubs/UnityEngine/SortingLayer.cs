// Stand-in for UnityEngine.SortingLayer: the project's sorting layers by name, each with its id ("Default" is 0).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly List<string> names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            if (!names.Contains(name))
            {
                names.Add(name);
            }
            return names.IndexOf(name);
        }
    }
}
