// Stand-in for UnityEngine.Material: a shader setup the game hands to renderers; nothing is drawn.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
