// Stand-in for UnityEngine.DrivenTransformProperties: which parts of a RectTransform a component drives.
namespace UnityEngine
{
    public enum DrivenTransformProperties
    {
        All = -1
    }
}
