/*
 * Shows the player's visible skills as cards in a grid, rebuilt from scratch on each onUIUpdate
 * once init has set the manager. Each card shows the current level's icon, the name, one star per
 * level and an exp bar, plus a rank badge for each effect on "体质", "智慧" or "魅力". Badge size comes
 * from the effect value relative to BasicUpRankValue at the skill's level.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillUI : MonoBehaviour
{
    public RectTransform skillItem;
    public RectTransform upRankItem;
    public GameObject star;
    public Sprite ConstitutionImage, WisdomImage, CharismaImage;
    public Sprite UpBigImage, UpMiddleImage, UpSmallImage;
    public GridLayoutGroup mainGrid;
    SkillManager m_skillManager;
    /// <summary>
    /// Reference values indexed by skill level, from 0 to 10.
    /// </summary>
    double[] BasicUpRankValue = {0, 200 , 300, 450, 675, 1000, 1500, 2250,3375,5000 , 7500};
   
    public void init(SkillManager sm)
    {
        m_skillManager = sm;
    }
    public delegate void onSkillBtnDown(Skill sk);
    public delegate void onSkillBtnUp();
    /// <summary>
    /// Destroy removes children only at the end of the frame, so childCount stays fixed during the
    /// loop. sk is declared inside the loop, so each card's handlers capture their own skill.
    /// </summary>
    public void onUIUpdate(onSkillBtnDown downDel, onSkillBtnUp upDel)
    {
        for (int i = 0; i < mainGrid.transform.childCount; i++)
        {
            Destroy(mainGrid.transform.GetChild(i).gameObject);
        }
        foreach (string Key in m_skillManager.skillDict.Keys)
        {
            Skill sk = m_skillManager.skillDict[Key];
            if (sk.visible)
            {
                RectTransform newSkillItem = Instantiate(skillItem) as RectTransform;
                _setSkillItem(newSkillItem, sk);
                newSkillItem.transform.SetParent(mainGrid.transform,false);
                EventTriggerListener.Get(newSkillItem.gameObject).onDown += () => { downDel(sk); };
                EventTriggerListener.Get(newSkillItem.gameObject).onUp += () => { upDel(); };
            }
        }
    }
    public void close()
    {
        this.gameObject.SetActive(false);
    }

    void _setSkillItem(RectTransform item,Skill sk) {
        Sprite icon = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "SkillIcon/" + sk.subData.icon);
        Image image = item.FindChild("UI_Image_SkillIcon").GetComponent<Image>();
        image.sprite = icon;
        Text name = item.FindChild("UI_Text_SkillName").GetComponent<Text>();
        name.text = sk.skillName;
        GridLayoutGroup star = item.FindChild("UI_StarArea").GetComponent<GridLayoutGroup>();
        for (int i = 0; i < sk.level; i++)
        {
            GameObject newStar = Instantiate(this.star);
            newStar.transform.SetParent(star.transform, false);
        }
        Slider expBar = item.FindChild("UI_Slider_ExpBar").GetComponent<Slider>();
        // Fill ratio of current exp to the next level's threshold.
        expBar.value = (float)sk.currentExp / (float)sk.nextMaxExp; 
        GridLayoutGroup upRankArea = item.FindChild("UI_UpRankArea").GetComponent<GridLayoutGroup>();
        foreach (Skill.EffectResult se in sk.effectResultList)
        {
            if (se.obj.titleName == "体质" || se.obj.titleName == "智慧" || se.obj.titleName == "魅力")
            {
                RectTransform newUpRankItem = Instantiate(upRankItem) as RectTransform;
                _setUpRankItem(newUpRankItem, se, sk.level);
                newUpRankItem.transform.SetParent(upRankArea.transform,false);
            }
        }
         
    }
    /// <summary>
    /// The ratio of the value to the level's reference picks the badge: below 0.665 small, below
    /// 1.33 middle, otherwise big. Level 2 with value 450 gives 1.5, a big badge, and negative
    /// values always fall under small.
    /// </summary>
    void _setUpRankItem(RectTransform item, Skill.EffectResult Se, int Level)
    {
        Image UI_Image_Stat = item.FindChild("UI_Image_Stat").GetComponent<Image>();
        Image UI_Image_Rank = item.FindChild("UI_Image_Rank").GetComponent<Image>();
        if (Se.obj.titleName == "体质")
            UI_Image_Stat.sprite = ConstitutionImage;
        else if (Se.obj.titleName == "智慧")
            UI_Image_Stat.sprite = WisdomImage;
        else if (Se.obj.titleName == "魅力")
            UI_Image_Stat.sprite = CharismaImage;
        if (Se.value / BasicUpRankValue[Level] < 0.665)
            UI_Image_Rank.sprite = UpSmallImage;
        else if (Se.value / BasicUpRankValue[Level] < 1.33)
            UI_Image_Rank.sprite = UpMiddleImage;
        else
            UI_Image_Rank.sprite = UpBigImage;
    }
}
