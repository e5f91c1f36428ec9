// Stand-in for TMPro.TextMeshProUGUI (TextMesh Pro): a UI text; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
