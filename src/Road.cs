/*
 * A road part that derives its two end points from its collider width and transform, and stores
 * its sprite colour in the saved tag string between two ^ marks.
 */
using System;
using System.Globalization;
using UnityEngine;

[AddComponentMenu("场景/路面")]
public class Road : Part
{
    public float width; //UNIT:M
    private BoxCollider2D bc;
    public Vector3 left = new Vector3();
    public Vector3 right = new Vector3();

    public Vector3 offset = new Vector3();
    public Road()
    {
        partId = 1000;
        m_type = Part.Type.ROAD;
    }

    void Awake()
    {
        bc = GetComponent<BoxCollider2D>();

        // _onInit reads the collider, so it may only run after bc is fetched.
        _onInit();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void getLine(ref Vector2 p0, ref Vector2 p1)
    {

    }

    protected override void _onInit()
    {
        // Width is the collider width times the x scale: a 2-unit collider at scale 3 gives 6, so
        // each end lies 3 units from the offset along x before Func.vectorRotate applies the z
        // angle and the position is added.
        width = bc.size.x * transform.localScale.x;
        Vector3 v = new Vector3((width) * 0.5f, 0, 0);

        left = Func.vectorRotate(offset - v,  transform.eulerAngles.z) + transform.position;
        right = Func.vectorRotate(offset + v, transform.eulerAngles.z) + transform.position;
    }

    protected override void _onLoad(Part.BaseData bd)
    {
        string cstr = string.Empty;

        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            // The colour is the text between the first and last ^; for a tag of "^^" both indexes
            // are 1, so nothing is parsed.
            int setionIndex = bd.tag.IndexOf('^')+1;
            int setionEndIndex = bd.tag.LastIndexOf('^');
            if (setionIndex > -1 && setionEndIndex > setionIndex)
            {
                cstr = bd.tag.Substring(setionIndex, setionEndIndex - setionIndex);
                string[] colorStr = cstr.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
                // Four comma-separated invariant-culture floats are read as red, green, blue and
                // alpha.
                sr.color = new Color(float.Parse(colorStr[0], CultureInfo.InvariantCulture), float.Parse(colorStr[1], CultureInfo.InvariantCulture), float.Parse(colorStr[2], CultureInfo.InvariantCulture), float.Parse(colorStr[3], CultureInfo.InvariantCulture));
            }
        }
    }

    protected override void _onSave(ref Part.BaseData bd)
    {
        //W^R,G,B,A^W
        bd.tag = "^";
        // Without a renderer the tag becomes "^^", which loading skips.
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            // Invariant culture keeps the decimal separator a dot, so _onLoad parses the text the
            // same way in any locale.
            bd.tag += sr.color.r.ToString(CultureInfo.InvariantCulture);
            bd.tag += "," + sr.color.g.ToString(CultureInfo.InvariantCulture);
            bd.tag += "," + sr.color.b.ToString(CultureInfo.InvariantCulture);
            bd.tag += "," + sr.color.a.ToString(CultureInfo.InvariantCulture);
        }
        bd.tag += "^";
    }
}
