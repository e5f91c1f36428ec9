/*
 * Collects the variants of one sound and picks one at random. Variants returns a copy of the list,
 * and picking from an empty group throws.
 */
using System.Collections.Generic;

public class SoundVariantGroup
{
    private readonly List<SoundEffect> variants = new List<SoundEffect>();

    public SoundEffect[] Variants
    {
        get { return variants.ToArray(); }
    }

    public void AddVariant(SoundEffect effect)
    {
        variants.Add(effect);
    }

    public SoundEffect GetRandomVariant()
    {
        return variants[UnityEngine.Random.Range(0, variants.Count)];
    }
}
