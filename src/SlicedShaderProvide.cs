/*
 * Every frame, in edit mode as well as play mode, this component writes the attached sprite's
 * position and size in its texture into a material. It writes the sprite's outer rectangle and its
 * inner nine-slice border lines, each as a fraction of the texture size, plus the object's local
 * scale. The material is built from a shader found by name, assigned to the renderer and cached on
 * first use. The renderer lookup is cached the same way.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class SlicedShaderProvide : MonoBehaviour
{
    Material d_material
    {
        get
        {
            // With no renderer the cached material is dropped, so a new one is built and assigned
            // once a renderer exists again.
            if (d_Spriterender == null)
            {
                _d_material = null;
                return null;
            }
            // Each component makes its own Material, so the floats set below affect only this
            // sprite and not others that use the renderer's previous material.
            if (_d_material == null)
            {
                d_Spriterender.sharedMaterial = new Material(Shader.Find("veldeTro/Sprites-Sliced"));
                _d_material = d_Spriterender.sharedMaterial;
            }
            return _d_material;
        }
    }
    Material _d_material;

    SpriteRenderer d_Spriterender
    {
        get
        {
            if (_d_SpreiteRender == null)
                _d_SpreiteRender = gameObject.GetComponent<SpriteRenderer>();
            return _d_SpreiteRender;
        }
    }

    private SpriteRenderer _d_SpreiteRender;

	[ContextMenu("Create Single Material")]
	void CreateSingleMaterial()
	{
		d_Spriterender.sharedMaterial = new Material (Shader.Find ("veldeTro/Sprites-Sliced"));
		this._d_material = null;
	}

	void Update()
	{
		d_SetShaderData ();
    }

    void d_SetShaderData()
    {
        // With no sprite there is no rectangle to measure, so nothing is written and the material
        // is left as it was.
        if (d_Spriterender == null || d_Spriterender.sprite == null)
            return;

        // Outer edges are the sprite's rectangle in texture space divided by the texture size; for
        // example, xMin 64 on a 256-wide texture gives 0.25.
        float left = this.d_Spriterender.sprite.textureRect.xMin / this.d_Spriterender.sprite.texture.width;
        this.d_material.SetFloat("_ll", left);
        float right = this.d_Spriterender.sprite.textureRect.xMax / this.d_Spriterender.sprite.texture.width;
        this.d_material.SetFloat("_rl", right);
        float top = this.d_Spriterender.sprite.textureRect.yMax / this.d_Spriterender.sprite.texture.height;
        this.d_material.SetFloat("_tl", top);
        float buttom = this.d_Spriterender.sprite.textureRect.yMin / this.d_Spriterender.sprite.texture.height;
        this.d_material.SetFloat("_bl", buttom);
        // Inner lines move inward by the sprite's border in pixels: x is left, z right, w top, y
        // bottom. For example, (64 + 16) / 256 gives 0.3125.
        float l = (this.d_Spriterender.sprite.textureRect.xMin + this.d_Spriterender.sprite.border.x) / this.d_Spriterender.sprite.texture.width;
        this.d_material.SetFloat("_l", l);
        float r = (this.d_Spriterender.sprite.textureRect.xMax - this.d_Spriterender.sprite.border.z) / this.d_Spriterender.sprite.texture.width;
        this.d_material.SetFloat("_r", r);
        float t = (this.d_Spriterender.sprite.textureRect.yMax - this.d_Spriterender.sprite.border.w) / this.d_Spriterender.sprite.texture.height;
        this.d_material.SetFloat("_t", t);
        float b = (this.d_Spriterender.sprite.textureRect.yMin + this.d_Spriterender.sprite.border.y) / this.d_Spriterender.sprite.texture.height;
        this.d_material.SetFloat("_b", b);
        // Only the local scale is passed, so scaling from parent transforms is not included.
        this.d_material.SetFloat("_sx", this.transform.localScale.x);
        this.d_material.SetFloat("_sy", this.transform.localScale.y);
    }
}
