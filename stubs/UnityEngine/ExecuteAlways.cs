// Stand-in for UnityEngine.ExecuteAlways: lets a script run in the editor too; the engine here has no editor.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute
    {
    }
}
