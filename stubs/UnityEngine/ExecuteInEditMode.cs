// Stand-in for UnityEngine.ExecuteInEditMode: lets a script run in edit mode; the engine here has no editor.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
