/*
 * Fills a hover tooltip for a character-usable item with its name, description, a star rating
 * built from prefab copies and one option row per feature. Ratings are counted in half stars, and
 * negative values are drawn with the background star prefabs. open only appends stars and feature
 * rows under StarArea and FeatureArea. clear must therefore run before the tooltip is reused, or
 * old children stay beside the new ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameActionTopTipFeatureOptionUI:MonoBehaviour {
    public Transform StarArea;
    public GameObject Star;
    public GameObject StarHalf;
    public GameObject StarBk;
    public GameObject StarHalfBk;
    public Text FeatureName;
    public Text FeatureDesc;

    /// <summary>
    /// Each unit of Level is a half star: 5 gives two Star copies and one StarHalf, -3 gives one
    /// StarBk and one StarHalfBk, and 0 adds nothing; existing stars are not removed.
    /// </summary>
    public void SetOption(string Name, string Desc, int Level) {
        FeatureName.text = Name;
        FeatureDesc.text = Desc;
        if (Level < 0)
        {
            Level = -Level;
            int i = Level / 2;
            for (int j = 0; j < i; j++)
            {
                GameObject go = Instantiate(StarBk);
                go.transform.SetParent(StarArea, false);
            }
            if (Level % 2 == 1)
            {
                GameObject go = Instantiate(StarHalfBk);
                go.transform.SetParent(StarArea, false);
            }
        }
        else
        {
            int i = Level / 2;
            for (int j = 0; j < i; j++)
            {
                GameObject go = Instantiate(Star);
                go.transform.SetParent(StarArea, false);
            }
            if (Level % 2 == 1)
            {
                GameObject go = Instantiate(StarHalf);
                go.transform.SetParent(StarArea, false);
            }
        }
    }
}

public class GameActionTopTipUI : MonoBehaviour {
    public GameObject ActionTip;
    public Text ActionItemName;
    public Text ItemDesc;
    public Transform StarArea;
    public GameObject Star;
    public GameObject StarHalf;
    public GameObject StarBk;
    public GameObject StarHalfBk;
    public Transform FeatureArea;
    public GameActionTopTipFeatureOptionUI FeatureOption;
    public GameObject FormulaTip;
    public Transform SkillInfoArea;
    public GameObject SkillInfoOption;
    public void open(ICharacterUseable Icu)
    {
        ActionTip.SetActive(true);

        ActionItemName.text = Icu.uName;
        ItemDesc.text = string.Empty;
        ItemDesc.text += Icu.uDesc;
        if (Icu is ItemGoods)
        {
            ItemGoods tng = Icu as ItemGoods;
            // Shows the item's weight as a percentage of the pack limit rounded to one decimal,
            // e.g. a ratio of 0.1234 displays 12.3%.
            ItemDesc.text += "\n\n<color=green>[重量占比" + System.Math.Round((tng.weight / GameWorld.Player.goodsPack.weightLimit) * 100d, 1) + "%]</color>";
        }
        // Same half-star rule as SetOption, with uLevel as the count.
        int starCount = Icu.uLevel;
        if (starCount < 0)
        {
            starCount = -starCount;
            int i = starCount / 2;
            for (int j = 0; j < i; j++)
            {
                GameObject go = Instantiate(StarBk);
                go.transform.SetParent(StarArea, false);
            }
            if (starCount % 2 == 1)
            {
                GameObject go = Instantiate(StarHalfBk);
                go.transform.SetParent(StarArea, false);
            }
        }
        else
        {
            int i = starCount / 2;
            for (int j = 0; j < i; j++)
            {
                GameObject go = Instantiate(Star);
                go.transform.SetParent(StarArea, false);
            }
            if (starCount % 2 == 1)
            {
                GameObject go = Instantiate(StarHalf);
                go.transform.SetParent(StarArea, false);
            }
        }
        if (Icu.features.Count > 0)
        {
            // A newline is added to the description only when it already has text.
            if(ItemDesc.text != string.Empty)
                ItemDesc.text += "\n";

            foreach (var f in Icu.features)
            {
                GameActionTopTipFeatureOptionUI go = Instantiate(FeatureOption);
                
                go.transform.SetParent(FeatureArea, false);
                // Negative features pass a negated level so their stars use the background
                // prefabs.
                go.SetOption(f.name , f.desc , f.negative ? -f.level : f.level);
            }
        }
    }

    public void close()
    {
        // Only hides the tip; spawned stars and feature rows stay until clear runs.
        ActionTip.SetActive(false);
    }

    public void SetFormulaTip(ICharacterUseable Icu)
    {
        // Empties the star and feature areas before showing the formula tip.
        clear();
        FormulaTip.SetActive(true);
    }

    /// <summary>
    /// 清楚所有区域的子物体
    /// </summary>
    public void clear()
    {
        // Destroy is deferred to the end of the frame, so the children still sit under these
        // transforms until then.
        foreach(Transform t in StarArea)
        {
            Destroy(t.gameObject);
        }
        foreach(Transform t in FeatureArea)
        {
            Destroy(t.gameObject);
        }
    }
}
