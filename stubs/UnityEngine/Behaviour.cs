// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        internal bool awoken;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (awoken && !destroyed && gameObject.activeInHierarchy)
                {
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledFlag && awoken && gameObject.activeInHierarchy; }
        }
    }
}
