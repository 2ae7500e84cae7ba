/*
 * Shows one item entry in an item list. set binds an ItemGoods and a side. updateUI fills in the
 * name, feature words, level stars and one set of status panels. select and deselect play
 * side-specific clips while hiding or restoring the optional sub button. The owning store supplies
 * that button through setSubBtn and subscribes to onClickedEvent and onSubBtnClickedEvent, which
 * fire from the UI button callbacks.
 */
using UnityEngine;
using GameLogic;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameUI_InteractItemOption : MonoBehaviour, GameUI.ITabGroupItem {

    public UnityEngine.UI.Image objStar;
    public UnityEngine.UI.Image objHalfStar;

    public UnityEngine.UI.Image objStarBk;
    public UnityEngine.UI.Image objHalfStarBk;

    public RectTransform uiSubFuncBtn;
    public RectTransform uiOptFrame;

    public RectTransform uiStarGroup;

    public UnityEngine.UI.Image uiIcon;   // 图片
    public UnityEngine.UI.Image uiImg;   // 图片
    public UnityEngine.UI.Text uiName;    // 名字

    public List<UnityEngine.UI.Text> uiFeatureList;

    public UnityEngine.UI.Text uiDurability;
    public UnityEngine.UI.Text uiUsageRate;
    public UnityEngine.UI.Text uiLifeTime;
    public UnityEngine.UI.Text uiCompleteRate;

    public UnityEngine.UI.Image uiDurabilityBkg;
    public UnityEngine.UI.Image uiUsageRateBkg;
    public UnityEngine.UI.Image uiLifeTimeBkg;
    public UnityEngine.UI.Image uiCompleteRateBkg;

    /// <summary>
    /// Raised by onBtnClicked and onSubBtnClicked with this option; with no subscriber nothing
    /// happens.
    /// </summary>
    public delegate void onClickedDel(GameUI_InteractItemOption itemOpt);
    public event onClickedDel onClickedEvent;

    public delegate void onSubBtnClickedDel(GameUI_InteractItemOption itemOpt);
    public event onSubBtnClickedDel onSubBtnClickedEvent;

    public float selectPos = 50f;
    /// <summary>
    /// Horizontal offset of the sub button icon; negated on the left side.
    /// </summary>
    public float subBtnIconPosOffset = 10f;

    bool m_onSelect;
    ItemGoods m_item;

    RectTransform m_SubBtnIconObj;

    /// <summary>
    /// Set in set; decides anchoring, icon offset and which left or right clips play.
    /// </summary>
    bool m_isLeft = true;
    RectTransform m_rectTf;

    string m_classTag;

    Animator m_anim;

    /// <summary>
    /// Level the stars were last built for; the -999 start makes the first updateUI build them.
    /// </summary>
    int m_lastLv = -999;

    public ItemGoods item {
        get { return m_item; }
    }

    public string classTag {
        get { return m_classTag; }
    }

    public RectTransform rectTransform {
        get { return m_rectTf; }
    }

    void Awake()
    {
        m_rectTf = GetComponent<RectTransform>();
        m_anim = GetComponent<Animator>();
    }

    /// <summary>
    /// The item's classId, as a string, must be a key in the logic lookup table, because the
    /// dictionary indexer throws on a missing key.
    /// </summary>
    public void set(ItemGoods ig, bool isLeft)
    {
        m_item = ig;
        m_isLeft = isLeft;
        uiIcon.sprite = m_item.uIcon;
        
        m_classTag = LogicManager.instance.itemClassQueryDict[ig.classId.ToString()].name;

        updateUI();

        // Left items anchor the sub button to the left edge, pivot on its right side and shift it
        // 30 units; right items mirror this.
        if (isLeft) {
            uiSubFuncBtn.anchorMin = new Vector2(0f, 0.5f);
            uiSubFuncBtn.anchorMax = new Vector2(0f, 0.5f);
            uiSubFuncBtn.pivot = new Vector2(1f, 0.5f);
            uiSubFuncBtn.anchoredPosition = new Vector2(30f, 0.0f);
        }
        else {
            uiSubFuncBtn.anchorMin = new Vector2(1f, 0.5f);
            uiSubFuncBtn.anchorMax = new Vector2(1f, 0.5f);
            uiSubFuncBtn.pivot = new Vector2(0f, 0.5f);
            uiSubFuncBtn.anchoredPosition = new Vector2(-30f, 0.0f);
        }
    }

    /// <summary>
    /// Takes ownership of iconObj. Any previous icon is destroyed, and null only hides the sub
    /// button. A new icon shows the button only while the item is not selected, since select hides
    /// it. The method always ends by snapping to the deselect pose.
    /// </summary>
    public void setSubBtn(RectTransform iconObj)
    {
        // 先清除所有的子节点
        if (m_SubBtnIconObj != null) {
            GameObject.Destroy(m_SubBtnIconObj.gameObject);
            m_SubBtnIconObj = null;
        }

        // 如果参数为空，就什么都不做。
        if (iconObj == null) {
            // 但隐藏子节点了
            if (uiSubFuncBtn.gameObject.activeSelf) {
                uiSubFuncBtn.gameObject.SetActive(false);
            }
        }
        else {
            // 物体未被选择，而且子节点处于隐藏状态
            if (!m_onSelect && !uiSubFuncBtn.gameObject.activeSelf) {
                uiSubFuncBtn.gameObject.SetActive(true);
            }

            m_SubBtnIconObj = iconObj;
            m_SubBtnIconObj.SetParent(uiSubFuncBtn.transform, false);

            if (m_isLeft) {
                iconObj.transform.localPosition = new Vector3(-subBtnIconPosOffset, 0f, 0f);
            }
            else {
                iconObj.transform.localPosition = new Vector3(subBtnIconPosOffset, 0f, 0f);
            }
        }

        resetAnim();
    }

    public void resetAnim()
    {
        if (m_isLeft) {
            m_anim.PlayInFixedTime("ItemOption_LeftDeselect");
        }
        else {
            m_anim.PlayInFixedTime("ItemOption_RightDeselect");
        }
    }

    public void updateUI()
    {
        if (m_item == null) {
            return;
        }
        uiName.text = m_item.uName;

        // Innate commodities are tinted pale blue; all other items stay white.
        uiImg.color = m_item.innateCommodity ? new Color(0.82f, 0.82f, 1.0f) : Color.white;
        
        int featureCount = m_item.features.Count;
        // Each text slot shows the feature with the same index plus a suffix, and slots past the
        // feature count are hidden. Example: 2 features in 3 slots hides the third.
        for(int i = 0; i < uiFeatureList.Count; i++) {
            if(featureCount > i) {
                uiFeatureList[i].gameObject.SetActive(true);
                uiFeatureList[i].text = m_item.features[i].name + "的";
            } else {
                uiFeatureList[i].gameObject.SetActive(false);
            }
        }

        // Stars are rebuilt only when the level changes. Every 2 levels give a full star and an
        // odd remainder gives a half star, and negative levels use the background styles. Example:
        // level 5 gives 2 stars and a half; level -3 gives 1 background star and a half.
        if (m_item.uLevel != m_lastLv) {
            // 清除所有星星
            foreach (RectTransform child in uiStarGroup) {
                GameObject.Destroy(child.gameObject);
            }
            m_lastLv = m_item.uLevel;

            // 优良级别为负
            if (m_item.uLevel < 0) {
                int lv = -m_item.uLevel;
                int addCount = lv / 2;

                for (int i = 0; i < addCount; i++) {
                    var newStar = Instantiate(objStarBk);
                    newStar.transform.SetParent(uiStarGroup, false);
                }

                if (lv % 2 == 1) {
                    var newStar = Instantiate(objHalfStarBk);
                    newStar.transform.SetParent(uiStarGroup, false);
                }
            }
            else {
                int lv = m_item.uLevel;
                int addCount = lv / 2;

                for (int i = 0; i < addCount; i++) {
                    var newStar = Instantiate(objStar);
                    newStar.transform.SetParent(uiStarGroup, false);
                }

                if (lv % 2 == 1) {
                    var newStar = Instantiate(objHalfStar);
                    newStar.transform.SetParent(uiStarGroup, false);
                }
            }
        }

        // 物品的熟悉度小于100%
        if (!m_item.complete && m_item.makeInfo != null) {
            if (!uiCompleteRateBkg.gameObject.activeSelf) {
                uiCompleteRateBkg.gameObject.SetActive(true);
            }
            // The rate is truncated, not rounded: a completionRate of 0.456 shows 45%.
            uiCompleteRate.text = ((int)(m_item.makeInfo.completionRate * 100)).ToString() + "%";

            // 关闭耐久度面板
            if (uiDurabilityBkg.gameObject.activeSelf) {
                uiDurabilityBkg.gameObject.SetActive(false);
            }

            // 关闭新鲜度面板
            if (uiLifeTimeBkg.gameObject.activeSelf) {
                uiLifeTimeBkg.gameObject.SetActive(false);
            }

            // 关闭损耗度面板
            if (uiUsageRateBkg.gameObject.activeSelf) {
                uiUsageRateBkg.gameObject.SetActive(false);
            }
        }
        else {
            // 关闭熟悉度面板
            uiCompleteRateBkg.gameObject.SetActive(false);

            // 耐久度面板
            // 打开耐久度面板
            if (m_item.itemData.durable) {
                if (!uiDurabilityBkg.gameObject.activeSelf) {
                    uiDurabilityBkg.gameObject.SetActive(true);
                }
                uiDurability.text = ((int)m_item.durabilityRate).ToString() + "%";
            }
            else {
                // 关闭耐久度面板
                if (uiDurabilityBkg.gameObject.activeSelf) {
                    uiDurabilityBkg.gameObject.SetActive(false);
                }
            }

            // 新鲜度度面板
            // 打开新鲜度度面板
            if (m_item.itemData.lifeTime > 0) {
                if (!uiLifeTimeBkg.gameObject.activeSelf) {
                    uiLifeTimeBkg.gameObject.SetActive(true);
                }
                float freshKeepingRate = m_item.ownerPack.freshKeepingRate;
                // A fresh-keeping rate of 0 counts as 1. Example: lifeTime 10 with rate 0.5 passes
                // 300 to the time formatter.
                float rate = freshKeepingRate == 0 ? 1f : freshKeepingRate;
                uiLifeTime.text = GameWorldManager.instance.getTimeRemainingTextShort(m_item.lifeTime * 60 * rate);
            }
            else {
                // 关闭新鲜度面板
                if (uiLifeTimeBkg.gameObject.activeSelf) {
                    uiLifeTimeBkg.gameObject.SetActive(false);
                }
            }

            // 损耗度度面板
            // 打开损耗度面板
            if (m_item.itemData.usageRateName != string.Empty) {
                if (!uiUsageRateBkg.gameObject.activeSelf) {
                    uiUsageRateBkg.gameObject.SetActive(true);
                }
                uiUsageRate.text = ((int)m_item.usageRate).ToString() + "%";
            }
            else {
                // 关闭损耗度面板
                if (uiUsageRateBkg.gameObject.activeSelf) {
                    uiUsageRateBkg.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns false if the item is already selected; otherwise it plays the select clip and hides
    /// the sub button.
    /// </summary>
    public bool select()
    {
        if (m_onSelect) {
            return false;
        }

        m_onSelect = true;

        if (m_isLeft) {
            m_anim.PlayInFixedTime("ItemOption_LeftSelect");
        }
        else {
            m_anim.PlayInFixedTime("ItemOption_RightSelect");
        }

        if (uiSubFuncBtn.gameObject.activeSelf) {
            uiSubFuncBtn.gameObject.SetActive(false);
        }

        return true;
    }

    /// <summary>
    /// Returns false if the item is not selected. Otherwise it also resets the frame's local
    /// position and shows the sub button again only when an icon is set.
    /// </summary>
    public bool deselect()
    {
        if (!m_onSelect) {
            return false;
        }

        m_onSelect = false;

        if (m_isLeft) {
            m_anim.PlayInFixedTime("ItemOption_LeftDeselect");
        }
        else {
            m_anim.PlayInFixedTime("ItemOption_RightDeselect");
        }

        uiOptFrame.transform.localPosition = new Vector3(0f, 0f, 0f);

        if (m_SubBtnIconObj != null && !uiSubFuncBtn.gameObject.activeSelf) {
            uiSubFuncBtn.gameObject.SetActive(true);
        }

        return true;
    }

    public void onBtnClicked()
    {
        if (onClickedEvent != null) {
            onClickedEvent(this);
        }
    }

    public void onSubBtnClicked()
    {
        if (onSubBtnClickedEvent != null) {
            onSubBtnClickedEvent(this);
        }
    }

    void OnDestroy()
    {

    }
}
