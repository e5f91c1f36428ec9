// Stand-in for UnityEngine.Rendering.SortingGroup: keeps the sorting layer its renderers are drawn in.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingLayerID;
    }
}
