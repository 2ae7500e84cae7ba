/*
 * Stores a background sprite's colour in the part's tag and restores it on load, except in
 * scene-maker mode. The tag holds the four RGBA components between two '^' markers, written and
 * parsed with the invariant culture.
 */
using UnityEngine;
using System.Globalization;

[AddComponentMenu("场景/背景组件")]
public class Background : Part
{
    public Background():base()
    {
        m_type = Type.BACKGROUND;
        partId = 10000;
    }
    void Start()
    {
    
    }
    void Update()
    {
        
    }
    protected override void _onLoad(BaseData bd)
    {
        if(GameWorldManager.instance.SceneMakerMode == true )
			return;
		
        string colorStr = string.Empty;
        SpriteRenderer spr = GetComponent<SpriteRenderer>();

        if (spr != null)
        {
            // For "^1,0.5,0,1^" idx is 1 and length is 10, which gives "1,0.5,0,1". Without
            // markers, or with the "^^" saved when there is no renderer, the check below fails and
            // the colour is left unchanged. Four components are required.
            int idx = bd.tag.IndexOf('^') + 1;
            int length = bd.tag.LastIndexOf('^');
            if (idx > -1 && length > idx)
            {
                colorStr = bd.tag.Substring(idx, length - idx);
                string[] colorRgb = colorStr.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

                Color color = new Color(float.Parse(colorRgb[0], CultureInfo.InvariantCulture), float.Parse(colorRgb[1], CultureInfo.InvariantCulture), float.Parse(colorRgb[2], CultureInfo.InvariantCulture), float.Parse(colorRgb[3], CultureInfo.InvariantCulture));

                spr.color = color;
            }
        }
    }

    protected override void _onSave(ref BaseData bd)
	{
		bd.tag = "^";
		SpriteRenderer spr = GetComponent<SpriteRenderer>();
		
		if (spr != null)
		{	
			bd.tag += spr.color.r.ToString(CultureInfo.InvariantCulture);
			bd.tag += ","+spr.color.g.ToString(CultureInfo.InvariantCulture);
			bd.tag += ","+spr.color.b.ToString(CultureInfo.InvariantCulture);
			bd.tag += ","+spr.color.a.ToString(CultureInfo.InvariantCulture);
		}
		
		bd.tag += "^";
	}
}
