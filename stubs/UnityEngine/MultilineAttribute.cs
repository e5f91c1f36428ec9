// Stand-in for UnityEngine.MultilineAttribute: the inspector edits the string in a box of several lines.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
        /// <summary>
        /// The line count is dropped here. Unity's attribute keeps it in a lines field.
        /// </summary>
        public MultilineAttribute(int lines)
        {
        }
    }
}
