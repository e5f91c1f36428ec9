/*
 * Draws a clamped integer as digit sprites, one renderer per position with index 0 holding the
 * ones digit, and can place a symbol sprite at positions 3 and 7. A per-position cache skips
 * sprite assignments that would not change anything.
 */
using System.Linq;
using System.Text;
using UnityEngine;

public class SpriteFont : MonoBehaviour
{
    public SpriteRenderer[] characters;
    public Sprite[] sprites;
    public int maxValue;
    private StringBuilder text;
    public bool showSpecialSymbols;
    private bool randomize;
    private int lastNum = -1;
    /// <summary>
    /// Sprite index last shown at each position, where -1 means blank and -2 means the symbol.
    /// </summary>
    private int[] lastChars;

    void Awake()
    {
        lastChars = Enumerable.Repeat(9, characters.Length).ToArray();
    }

    void Start()
    {
        text = new StringBuilder(0, 20);
        SetValueMod10(0);
        randomize = GlobalVariables.instance.randomize;
    }

    public void SetValueMod10(int value)
    {
        if (!isActiveAndEnabled)
        {
            // Returning before lastNum is stored means the same value is still applied on a later
            // call once the object is enabled.
            return;
        }

        if (value > maxValue)
        {
            value = maxValue;
        }

        if (value == lastNum)
        {
            return;
        }
        lastNum = value;

        int last = value;

        for (int i = 0; i < characters.Length; i++)
        {
            // Once the remaining value reaches 0, higher positions are blanked as leading zeros,
            // so position 0 alone still shows a 0.
            if (last == 0 && i != 0)
            {
                if (lastChars[i] != -1)
                {
                    characters[i].sprite = null;
                    lastChars[i] = -1;
                }
                continue;
            }

            // Symbol positions take no digit: with the symbols shown, 1234 gives 4, 3, 2, symbol,
            // 1 and then blanks.
            if (showSpecialSymbols && (i == 3 || i == 7))
            {
                if (lastChars[i] != -2)
                {
                    characters[i].sprite = sprites[10];
                    lastChars[i] = -2;
                }
                continue;
            }

            // Random digits still divide the value, so the number of filled positions follows the
            // real value.
            int digit = randomize ? UnityEngine.Random.Range(0, 10) : last % 10;
            last /= 10;
            if (lastChars[i] != digit)
            {
                characters[i].sprite = sprites[digit];
                lastChars[i] = digit;
            }
        }
    }
}
