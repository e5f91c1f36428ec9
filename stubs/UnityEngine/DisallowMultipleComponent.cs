// Stand-in for UnityEngine.DisallowMultipleComponent: an editor check against adding a script twice to one object.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
