using System.Collections.Generic;

// The round-robin variants of one freestyle drum velocity layer.
public class SoundVariantGroup
{
    private readonly List<SoundEffect> variants = new List<SoundEffect>();

    // All variants.
    public SoundEffect[] ʼˀʲʵʾʷˁʴʷʽˀ
    {
        get { return variants.ToArray(); }
    }

    // Adds a variant.
    public void ʼʺʾʼˁʼʹˁˁʷʻ(SoundEffect effect)
    {
        variants.Add(effect);
    }

    // A variant picked at random.
    public SoundEffect ʴˁʸʸʺˁʽʷʶʹʼ()
    {
        return variants[UnityEngine.Random.Range(0, variants.Count)];
    }
}
