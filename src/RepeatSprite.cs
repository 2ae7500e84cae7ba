/*
 * Tiles a sprite across the object's horizontal scale. init measures one unscaled tile, then
 * _update rebuilds child renderers side by side and hides the original renderer.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RepeatSprite : MonoBehaviour
{
    private SpriteRenderer _sprite;

    private Vector2 _spriteSize;
    private float _scale;

    void Awake()
    {
        _sprite = GetComponent<SpriteRenderer>();
    }
    // Use this for initialization
    void Start()
    {

    }

    public void init()
    {
        // The source renderer must be enabled for its bounds to be valid.
        _sprite.enabled = true;
        // Dividing the world bounds by the local scale gives the size of one tile at scale 1.
        _spriteSize = new Vector2(_sprite.bounds.size.x / transform.localScale.x, _sprite.bounds.size.y / transform.localScale.y);
        _update();
    }

    /// <summary>
    /// 推断更新
    /// </summary>
    void _update()
    {
        _scale = transform.localScale.x;
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // Old tiles are removed first, so calling init again does not stack copies.
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        GameObject go = new GameObject();
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        go.transform.position = transform.position;
        sr.sprite = _sprite.sprite;

        GameObject srobj;
        int countx;
        // One tile per unit of x scale plus one: at scale 3 that makes 4 tiles, starting 1.5 tiles
        // left of centre and spaced one tile apart.
        countx = (int)(_sprite.bounds.size.x / _spriteSize.x) + 1;
        Vector3 start = transform.position - new Vector3((countx - 1) * 0.5f * _spriteSize.x, 0);
        for (int i = 0, n = countx; i < n; i++)
        {
            srobj = GameObject.Instantiate(go);
            srobj.transform.position = start + (new Vector3(_spriteSize.x, 0)) * i;
            srobj.transform.localScale = new Vector3(1, transform.localScale.y, 1);
            srobj.transform.parent = transform;
        }

        DestroyImmediate(go);

        _sprite.enabled = false;
    }

    private void OnGUI()
    {
    }
}
