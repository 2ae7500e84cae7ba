/*
 * On Awake, in edit mode too, sets the sprite's local z to -0.04 while keeping x and y.
 */
using UnityEngine;

/// <summary>
/// 前景显示组件
/// </summary>
[AddComponentMenu("场景/物件前景组件")]
[RequireComponent(typeof (SpriteRenderer))]
[ExecuteInEditMode]
public class GoodsForeground : MonoBehaviour
{
	void Awake()
	{
		var p = transform.localPosition;
		p.z = -0.04f;
		transform.localPosition = p;
	}
}
