// Stand-in for UnityEngine.DrivenRectTransformTracker: in Unity it locks driven RectTransform values in the editor's
// inspector; with no editor here it keeps nothing.
namespace UnityEngine
{
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
