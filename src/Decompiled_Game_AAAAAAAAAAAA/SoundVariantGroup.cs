using System.Collections.Generic;

public class SoundVariantGroup
{
    private readonly List<SoundEffect> variants = new List<SoundEffect>();

    public SoundEffect[] ʼˀʲʵʾʷˁʴʷʽˀ
    {
        get { return variants.ToArray(); }
    }

    public void ʼʺʾʼˁʼʹˁˁʷʻ(SoundEffect effect)
    {
        variants.Add(effect);
    }

    public SoundEffect ʴˁʸʸʺˁʽʷʶʹʼ()
    {
        return variants[UnityEngine.Random.Range(0, variants.Count)];
    }
}
