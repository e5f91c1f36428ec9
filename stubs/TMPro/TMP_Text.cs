// Stand-in for TMPro.TMP_Text (TextMesh Pro): keeps the text and measures it as 18 units a character (half of the default 36 pt size) on one 36-unit line.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        private const float FontSize = 36f;

        public string text = "";

        public float alpha
        {
            get { return color.a; }
            set { color = new Color(color.r, color.g, color.b, value); }
        }

        // The size is measured from the string whenever it is read, so there is no mesh to rebuild.
        public void ForceMeshUpdate(bool ignoreActiveState = false)
        {
        }

        public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
        {
            return new Vector2((text ?? "").Length * FontSize * 0.5f, FontSize);
        }

        // The size the whole text asks for.
        public Vector2 GetPreferredValues()
        {
            return GetRenderedValues(false);
        }
    }
}
