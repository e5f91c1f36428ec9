// Stand-in for UnityEngine.UI.Text: a UI text that keeps its string; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text = "";
    }
}
