/*
 * Sets the _OutputSaturation shader value on this object's sprite. It writes through a
 * MaterialPropertyBlock, so the shared material is left unchanged. The seven SetShaderValue
 * methods all write the same property, and Awake must run before any of them is called.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DesaturateSprite : MonoBehaviour {
    private SpriteRenderer spriteRenderer;
    private MaterialPropertyBlock propertyBlock;
    private int propertyId;

    public void SetShaderValue6(float value) {
        // Reading the current block first keeps any other per-renderer overrides. Only the
        // saturation value is replaced before the block is written back.
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat(propertyId, value);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public void Awake() {
        propertyBlock = new MaterialPropertyBlock();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // The property ID is cached once here, so the setters do not have to look up the name on
        // each call.
        propertyId = Shader.PropertyToID("_OutputSaturation");
    }

    public void SetShaderValue2(float value) {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat(propertyId, value);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public void SetShaderValue5(float value) {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat(propertyId, value);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public void SetShaderValue1(float value) {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat(propertyId, value);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public void SetShaderValue7(float value) {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat(propertyId, value);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public void SetShaderValue3(float value) {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat(propertyId, value);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public void SetShaderValue4(float value) {
        spriteRenderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetFloat(propertyId, value);
        spriteRenderer.SetPropertyBlock(propertyBlock);
    }
}
