/*
 * Applies a visible-window fade (close and far limits plus close and far fade distances) to child
 * sprite renderers through per-renderer material property blocks. Awake registers with the
 * required TrackFadeManager and caches the shader property IDs. SetVisibleWindow stores the four
 * values and pushes them to each collected renderer. Renderers are gathered lazily on the first
 * apply and kept only if they are tagged NoteLayerFadeable and use one of supportedMaterials.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TrackFadeManager))]
public class TrackFadeMaterials : MonoBehaviour, IChartSectionProvider
{
    protected List<SpriteRenderer> renderers;

    [SerializeField]
    protected Material[] supportedMaterials;

    protected float farLimit;
    protected float closeLimit;
    protected float fadeDistance;
    protected float fadeDistanceClose;
    protected TrackFadeManager fadeManager;
    protected int farLimitId;
    protected int closeLimitId;
    protected int fadeDistanceId;
    protected int fadeDistanceCloseId;
    protected MaterialPropertyBlock propertyBlock;

    public virtual ChartData Section
    {
        get { return ChartData.Highway; }
    }

    protected void Awake()
    {
        fadeManager = GetComponent<TrackFadeManager>();
        fadeManager.RegisterFadeListener(this);

        renderers = new List<SpriteRenderer>();
        propertyBlock = new MaterialPropertyBlock();

        farLimitId = Shader.PropertyToID("_FarLimit");
        closeLimitId = Shader.PropertyToID("_CloseLimit");
        fadeDistanceId = Shader.PropertyToID("_FadeDistance");
        fadeDistanceCloseId = Shader.PropertyToID("_FadeDistanceClose");
        // Replaces the list created above with one preallocated for 1000 entries, so collection
        // rarely needs to grow it.
        renderers = new List<SpriteRenderer>(1000);
    }

    protected virtual void CollectNoteRenderers()
    {
        renderers.Clear();
        // Passing true includes inactive children, so hidden sprites are faded too.
        GetComponentsInChildren(true, renderers);
        for (int i = 0; i < renderers.Count; i++)
        {
            SpriteRenderer sr = renderers[i];

            Material srmat = sr.sharedMaterial;
            bool AcceptSprite = false;

            if (sr.CompareTag("NoteLayerFadeable"))
            {
                foreach (var mat in supportedMaterials)
                {
                    if (srmat == mat)
                    {
                        AcceptSprite = true;
                        break;
                    }
                }
            }

            //clear out any sprites that don't have a support material
            if(AcceptSprite == false)
            {
                // After removing, decrementing i revisits the shifted element; e.g. removing index
                // 3 sets i to 2, and the loop's increment returns it to 3.
                renderers.RemoveAt(i);
                i--;
            }
        }
    }

    public void SetVisibleWindow(float closeLimit, float farLimit, float fadeDistance, float fadeDistanceClose)
    {
        this.fadeDistance = fadeDistance;
        this.fadeDistanceClose = fadeDistanceClose;
        this.farLimit = farLimit;
        this.closeLimit = closeLimit;

        ApplyFadeSettings();
    }

    protected virtual void ApplyFadeSettings()
    {
        // The renderer list is only collected while it is empty.
        if (renderers.Count == 0)
        {
            CollectNoteRenderers();
        }

        foreach (var sr in renderers)
        {
            // Destroyed renderers compare equal to null in Unity and are skipped.
            if (sr == null)
            {
                continue;
            }

            // Reading the current block first keeps any other properties already set on this
            // renderer.
            sr.GetPropertyBlock(propertyBlock);
            propertyBlock.SetFloat(closeLimitId, closeLimit);
            propertyBlock.SetFloat(farLimitId, farLimit);
            propertyBlock.SetFloat(fadeDistanceId, fadeDistance);
            propertyBlock.SetFloat(fadeDistanceCloseId, fadeDistanceClose);
            sr.SetPropertyBlock(propertyBlock);
        }
    }
}
