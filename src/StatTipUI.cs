/*
 * Builds a bar chart that splits one player attribute (constitution, wisdom or charisma) into
 * shares: base, each skill, status effects, small leftovers and any reduction. PercentCalc reads
 * the attribute's totals and skill effects from GameWorld.Player and returns label text mapped to
 * a fraction. SoftingChart sizes the chart area to the number of entries and adds one bar prefab
 * per entry, its width proportional to the absolute fraction, then colours it. Each label holds a
 * name and a percent separated by a newline and ';', which SoftingChart splits to hide the percent
 * on narrow bars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatTipUI : MonoBehaviour
{
	public Text uiTitle;
	public Text uiDesc;
	public Transform uiChartArea;
	public GameObject uiStatTipSub;
    /// <summary>
    /// Palette for positive bars after the first, taken in turn by SoftingChart.
    /// </summary>
    public Color[] Color;

    /// <summary>
    /// The dictionary keys are display labels. A skill name that appears twice in the effect list
    /// makes skillBound.Add throw.
    /// </summary>
    private Dictionary<string, double> PercentCalc(StatType St)
    {
        Dictionary<string, double> indic = new Dictionary<string, double>();
        Dictionary<string, double> skillBound = new Dictionary<string, double>();
        
        double statValue = 0;
        double pureStatValue = 0;
        double bufferStatVlaue = 0;
        double skillStatValue = 0;
        double statusStatValue = 0;
        double max = 0;
        double bufferRatio = 0;

        // A StatType other than these three leaves every sum at zero.
        if (St == StatType.Constitution)
        {
            statValue = GameWorld.Player.info.Constitution.value;
            pureStatValue = GameWorld.Player.info.Constitution.baseValue;
            bufferStatVlaue = GameWorld.Player.info.Constitution.bufferValue;
            max = GameWorld.Player.info.Constitution.max;
            bufferRatio = GameWorld.Player.info.Constitution.bufferRatio;
            List<SkillManager.AttributeSkillEffect> list = GameWorld.Player.skillManager.getSkillEffect(GameWorld.Player.info.Constitution);
            foreach (SkillManager.AttributeSkillEffect ses in list)
            {
                skillBound.Add(ses.skill.skillName, ses.value);
                skillStatValue += ses.value;
            }
        }
        else if (St == StatType.Wisdom)
        {
            statValue = GameWorld.Player.info.Wisdom.value;
            pureStatValue = GameWorld.Player.info.Wisdom.baseValue;
            bufferStatVlaue = GameWorld.Player.info.Wisdom.bufferValue;
            max = GameWorld.Player.info.Wisdom.max;
            bufferRatio = GameWorld.Player.info.Wisdom.bufferRatio;
            List<SkillManager.AttributeSkillEffect> list = GameWorld.Player.skillManager.getSkillEffect(GameWorld.Player.info.Wisdom);
            foreach (SkillManager.AttributeSkillEffect ses in list)
            {
                skillBound.Add(ses.skill.skillName, ses.value);
                skillStatValue += ses.value;
            }
        }
        else if (St == StatType.Charisma)
        {
            statValue = GameWorld.Player.info.Charisma.value;
            pureStatValue = GameWorld.Player.info.Charisma.baseValue;
            bufferStatVlaue = GameWorld.Player.info.Charisma.bufferValue;
            max = GameWorld.Player.info.Charisma.max;
            bufferRatio = GameWorld.Player.info.Charisma.bufferRatio;
            List<SkillManager.AttributeSkillEffect> list = GameWorld.Player.skillManager.getSkillEffect(GameWorld.Player.info.Charisma);
            foreach (SkillManager.AttributeSkillEffect ses in list)
            {
                skillBound.Add(ses.skill.skillName, ses.value);
                skillStatValue += ses.value;
            }
        }


        // Status gain is whatever the total holds beyond base and skills, truncated by the int
        // cast; for example, 57.8 - 40 - 10 = 7.8 becomes 7.
        statusStatValue = (int)(statValue - pureStatValue - skillStatValue);
        if (statusStatValue >= 0)
        {
            double scale = 1;
            // When (base + buffer) * ratio exceeds max, every share shrinks by max over that
            // product; for example, (40 + 20) * 2 = 120 against max 100 gives a scale of 0.833.
            if ((pureStatValue + bufferStatVlaue) * bufferRatio > max)
            {
                scale = max / ((pureStatValue + bufferStatVlaue) * bufferRatio);
            }
            double smallsumOfAttr = 0;
            // Shares are rounded to three decimals; for example, base 40 of total 57 at scale 1
            // gives 0.702.
            double BaseValue = System.Math.Round(pureStatValue / statValue*scale,3);
            indic.Add(PercentText("基础", BaseValue), BaseValue);

            foreach(KeyValuePair<string,double>skb in skillBound)
            {
                double Value = System.Math.Round(skb.Value / statValue*scale,3);
                // Parts of 3% or less are not listed on their own but summed into one catch-all
                // entry.
                if (Value > 0.03)
                {
                    indic.Add(PercentText(skb.Key, Value), Value);
                }
                else
                {
                    smallsumOfAttr += Value;
                }
            }

            // A status part of exactly zero adds no entry at all.
            if (statusStatValue > 0)
            {
                double SatusValue = System.Math.Round(statusStatValue / statValue*scale, 3);
                if (SatusValue > 0.03)
                {
                        indic.Add(PercentText("状态增加", SatusValue), SatusValue);
                }else
                {
                    smallsumOfAttr += SatusValue;
                }
            }
            if (smallsumOfAttr > 0)
            {
                indic.Add(PercentText("其他",  smallsumOfAttr), smallsumOfAttr);
            }
        }
        else
        {
            double smallsumOfAttr = 0;
            // Here the total is below base plus skills. MinusAdj is the lost amount as a fraction
            // of base plus skills; for example, base 40, skills 10 and total 45 give 0.1, and the
            // base share becomes 40 / 50 * 0.9 = 0.72.
            double MinusAdj = System.Math.Round(-statusStatValue / (pureStatValue + skillStatValue), 3);
            
            double BaseValue = System.Math.Round(pureStatValue / (pureStatValue + skillStatValue)*(1-MinusAdj), 3);
            indic.Add(PercentText("基础",BaseValue), BaseValue);

            foreach(KeyValuePair<string,double> skb in skillBound)
            {
                double Value = System.Math.Round(skb.Value / (pureStatValue + skillStatValue) * (1 - MinusAdj), 3);
                if (Value > 0.03)
                {
                    indic.Add(PercentText(skb.Key, Value), Value);
                }
                else
                {
                    smallsumOfAttr += Value;
                }
            }
            if (smallsumOfAttr > 0)
            {
                indic.Add(PercentText("其他", smallsumOfAttr), smallsumOfAttr);
            }
            // The reduction's value is stored negative, which SoftingChart paints black, while its
            // label shows the positive percent.
            indic.Add(PercentText("其他减少", MinusAdj),-MinusAdj);
        }

        return indic;
    }

	public void SoftingChart(string Title,string Desc,StatType St)
	{
		// New bars are added under uiChartArea; existing children are not removed here.
		uiTitle.text = Title;
		uiDesc.text = Desc;
	
        Dictionary<string,double> Indic= PercentCalc(St);
        RectTransform ChartArea = this.uiChartArea.parent.GetComponent<RectTransform>();
        Vector2 ts=ChartArea.sizeDelta;
        // Width is 600 for one entry plus 200 per extra entry, capped at 1900; 4 entries give 1200
        // and 9 would give 2200, capped to 1900.
        ts.x = 600 + (Indic.Count - 1) * 200;
        if (ts.x > 1900)
        {
            ts.x = 1900;
        }
        ChartArea.sizeDelta = ts;

        // Bars share the area minus 30; for example, a 1200-wide area and a share of 0.702 give a
        // bar about 821 wide.
        float chartWidth = ChartArea.sizeDelta.x - 30;
        int PlusCount = 0;
        List<string> Key = new List<string>(Indic.Keys);

        for (int i=0;i< Key.Count; ++i)
        {
            GameObject g = GameObject.Instantiate(uiStatTipSub) as GameObject;
            g.transform.SetParent(this.uiChartArea, false);

            double Percent;
            // The key always exists, since it came from the same dictionary.
            Indic.TryGetValue(Key[i], out Percent);
            float ChartValue = chartWidth * (float)System.Math.Abs(Percent);
            g.GetComponent<RectTransform>().sizeDelta = new Vector2(ChartValue, 200);
            string[] textName = Key[i].Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Under 80 wide only the name part before ';' is shown; the percent is dropped.
            if (ChartValue < 80)
            {
                g.transform.GetChild(0).GetComponent<Text>().text = textName[0];
            }else
            {
                g.transform.GetChild(0).GetComponent<Text>().text = textName[0] + textName[1];
            }

            Color c = new Color();
            // The first key enumerated gets the attribute's own colour.
            if (i == 0)
            {
                if (St == StatType.Constitution)
                {
                    c = new Color (0.8980392f,0.2784314f,0.0000000f,200f);  //体质
                }
                else if(St== StatType.Wisdom)
                {
                    c = new Color (0.1215686f,0.4000000f,0.8588235f,200f); //智力
                }else if(St == StatType.Charisma)
                {
                    c = new Color (0.8235294f,0.2666667f,0.8078432f,200f);  //魅力
                }
            }else if (Indic[Key[i]] < 0)
			{
				// Negative entries, which can only be the reduction, get a dark bar and white
				// text.
				c = new Color (0.0f, 0.0f, 0.0f, 0.9f);//黑色
				///文字特殊处理
				g.transform.GetChild (0).GetComponent<Text> ().color = UnityEngine.Color.white;
			}else{
                // The index wraps when PlusCount + 1 reaches the palette length; with 4 colours
                // the sequence is 0, 1, 2, 0, 1, 2.
                c = Color[PlusCount];
                PlusCount++;
                if ((PlusCount + 1) >= Color.Length)
                {
                    PlusCount = 0;
                }
			}

			g.GetComponent<Image> ().color = c;
		}
	}

    private string PercentText(string s,double d)
    {
        // The result is the name, a newline, ';', then d times 100 and '%'. SoftingChart splits on
        // the ';'.
        s = s + "\n;" + (d * 100).ToString() + "%";
        return s;
    }
}
