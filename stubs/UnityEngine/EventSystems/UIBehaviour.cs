// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of UI components, with overridable enable and disable.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
