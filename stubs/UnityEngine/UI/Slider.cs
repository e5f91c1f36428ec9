// Stand-in for UnityEngine.UI.Slider: keeps its value within 0..1 (Unity's default range); nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Slider : MonoBehaviour
    {
        private float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp01(value); }
        }
    }
}
