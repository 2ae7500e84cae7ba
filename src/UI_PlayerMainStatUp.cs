/*
 * Runs a rising bubble that grows with the experience fed to AddExp. It bursts into a copy of
 * EndFx when it outlives its lifetime, grows past MaxLagerSize after MinAliveTime, or goes
 * UnUpdateTime with no new experience. Start rolls its speed, swing flag and lifetime and records
 * size ratios. Update moves it up, advances both timers and resizes it through SetBodySize.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_PlayerMainStatUp : MonoBehaviour {
	
	public float MaxLifeTime;
	
	public float UnUpdateTime;
	
	public float MinUpSpeed;
	
	public float MaxUpSpeed;
	
	public float AreaRate;
	
	public float AnimRate;
	
	public float MaxAnimSpeed;
	
	public float MaxLagerSize;
	
	public float MinSize;

	public float MinAliveTime;

	public GameObject EndFx;


	public RectTransform ChildRt;
	
	private float UpSpeed;
	
	private float CountTime;
	
	private float UnUpdateConutTime;
	
	private bool Swing;
	
	private Animation anim;
	
	private RectTransform MainRt;
	
	private RectTransform FxRt;
	
	private double HandleExp;

	private float CurrentSize;
	
	private float ParentChildSizeRate;
	
	private float BoomFxSizeRate;
	
	// Use this for initialization
	void Start () {
		UpSpeed = Random.Range(MinUpSpeed, MaxUpSpeed);
		
		int SwingRan = Random.Range(0, 2);
		Swing = SwingRan == 1 ? true : false;
		
		MainRt = GetComponent<RectTransform>();
		
		if (ChildRt != null) {
			ParentChildSizeRate = ChildRt.sizeDelta.x / MainRt.sizeDelta.x;
		}
		
		anim = GetComponent<Animation>();
		
		if (EndFx != null) {
			FxRt = EndFx.GetComponent<RectTransform>();
			BoomFxSizeRate = FxRt.sizeDelta.y / FxRt.sizeDelta.x;
		}

		// Lifetime varies by ±20%, so a MaxLifeTime of 2 gives between 1.6 and 2.4 seconds.
		MaxLifeTime = MaxLifeTime * Random.Range(0.8f, 1.2f);
	}

	// Update is called once per frame
	void Update () {
		if (CountTime >= MaxLifeTime || (CurrentSize > MaxLagerSize && CountTime > MinAliveTime) || UnUpdateConutTime > UnUpdateTime) {
			
			if (EndFx != null) {
				GameObject FxObj = GameObject.Instantiate(EndFx);
				FxObj.transform.SetParent(transform.parent, false);
				FxObj.transform.localPosition = transform.localPosition;
				
				RectTransform FxObjRt = FxObj.GetComponent<RectTransform>();
				// The burst is 1.8 times the bubble's side and keeps the EndFx prefab's own
				// height-to-width ratio.
				FxObjRt.sizeDelta = new Vector2(CurrentSize * 1.8f, CurrentSize * BoomFxSizeRate * 1.8f);

				if (EndFx.name == "Anim_StatUpExplode") {
					Color BColor = GetComponent<Image>().color;
					FxObj.GetComponent<Image>().color = new Color (BColor.r, BColor.g, BColor.b, 0.8f);
				}
			}

			GameObject.Destroy(transform.gameObject);
		}else {
			transform.localPosition += new Vector3(0f, UpSpeed * Time.deltaTime, 0f);
			CountTime += Time.deltaTime;
			UnUpdateConutTime += Time.deltaTime;
			SetBodySize();
		}
	}
	
	public void AddExp (double AddExp) {
		HandleExp += AddExp;
		// Each addition restarts the idle timer that would otherwise end the bubble after
		// UnUpdateTime.
		UnUpdateConutTime = 0;
	}
	
	//计算大小
	private void SetBodySize () {
		// Until experience arrives, the laid-out size is kept and CurrentSize stays 0.
		if (HandleExp <= 0) {
			return;
		}
		// The square root makes the area follow experience: 100 experience at AreaRate 1 gives a
		// side of 10.
		CurrentSize = Mathf.Sqrt((float)(HandleExp * AreaRate));
		
		if (CurrentSize < MinSize) {
			CurrentSize = MinSize;
		}
		
		MainRt.sizeDelta = new Vector2(CurrentSize, CurrentSize);
		if (ChildRt != null) {
			ChildRt.sizeDelta = new Vector2(CurrentSize * ParentChildSizeRate, CurrentSize * ParentChildSizeRate);
		}

		float AnimSpeed = CurrentSize / AnimRate;
		
		if (AnimSpeed > MaxAnimSpeed) {
			AnimSpeed = MaxAnimSpeed;
		}
		anim[anim.clip.name].speed = AnimSpeed;
	}
}
