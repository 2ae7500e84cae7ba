/*
 * Shows a tip with an icon, title and description that either rises or fades in. From
 * StartFadeTime it fades out, and it destroys itself at MaxLifeTime or when alpha hits zero.
 * SetTips fills in the content, using the given sprite or else IconType[Type].
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_PlayerGetSomeTips : MonoBehaviour  {
	
	public float MaxLifeTime;
	
	public float StartFadeTime;
	
	public float UpSpeed;
	
	public float FadeRate;
	
	public Image UseIcon;
	
	public Image uiColorImage;
	
	public Text TipsTitle;
	
	public Text TipsDesc;
	
	public Sprite[] IconType;
	
	public ShowType AnimType;
	
	private float CountTime;
	
	private CanvasGroup Cg;
	
	// Use this for initialization
	void Start () {
		Cg = GetComponent<CanvasGroup>();
		
		if (AnimType == ShowType.Fade) {
			Cg.alpha = 0;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if (CountTime >= MaxLifeTime) {
			GameObject.Destroy(transform.gameObject);
		}else {
			
			if (CountTime >= StartFadeTime) {
				// FadeRate is taken off once per frame, not scaled by frame time. In Fade mode the
				// +0.02 below adds back against it.
				Cg.alpha -= FadeRate;
				if (Cg.alpha == 0) {
					GameObject.Destroy(transform.gameObject);
				}
			}
			
			if (AnimType == ShowType.Up) {
				transform.localPosition += new Vector3(0f, UpSpeed * Time.deltaTime, 0f);	
			}else {
				Cg.alpha += 0.02f;
			}
			
			
			CountTime += Time.deltaTime;
		}
	}
	
	public void SetTips (int Type, string Title, string Desc, Sprite Sp = null) {
		
		if (Sp != null) {
			UseIcon.sprite = Sp;
		}else {
			if (UseIcon != null) {
				UseIcon.sprite = IconType[Type];
			}
		}
		
		TipsTitle.text = Title;
		TipsDesc.text = Desc;
	}
	
	public void SetColor (Color Co) {
		uiColorImage.color = Co;
	}
	
}
