// Stand-in for AOT.MonoPInvokeCallbackAttribute: marks a method that native code calls back (for IL2CPP); no effect here.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
