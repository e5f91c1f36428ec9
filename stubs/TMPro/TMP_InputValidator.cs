// Stand-in for TMPro.TMP_InputValidator (TextMesh Pro): an asset that checks each character typed into an input field.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
