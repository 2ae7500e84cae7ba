/*
 * Lays out the children of its transform in a row or a column every frame, in edit mode as well.
 * Each child is stacked after the previous one by its RectTransform size plus Space.
 */
using UnityEngine;
[ExecuteInEditMode]
public class LayoutImage : MonoBehaviour {
    public SoftingType ChooseType;
    public bool NormalOrder;
    public float Left;
    public float Top;
    public float Space;

    void Start () {
    
    }
    void Update () {
        // Any ChooseType other than ST_LEFT takes the column branch below.
        if (ChooseType == SoftingType.ST_LEFT)
        {
            float heightNow = Left;
            for (int i = 0;i< transform.childCount;i++)
            {
                Transform obj = transform.GetChild(i);
                float space = Space;
                // The first child sits exactly at the start offset; only the children after it get
                // the gap.
                if (i == 0)
                {
                    space = 0;
                }
                // With NormalOrder, Left 10, Space 5 and widths 100 and 50: child 0 goes to x 10
                // and heightNow becomes 110. Child 1 goes to x 115 and heightNow becomes 165, so
                // child 2 lands at 170.
                obj.transform.localPosition = new Vector3( NormalOrder ? heightNow + space : heightNow - space, Top, 0);
                if (NormalOrder)
                {
                    heightNow += obj.GetComponent<RectTransform>().rect.size.x + space;
                }else
                {
                    heightNow -= obj.GetComponent<RectTransform>().rect.size.x + space;
                }
                
            }
        }else
        {
            // Columns start at -Top and, with NormalOrder, run down the y axis.
            float heightNow = -Top;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform obj = transform.GetChild(i);
                float space = Space;
                if (i == 0)
                {
                    space = 0;
                }
                // As in a row, the gap goes the way the column grows and is carried into heightNow.
                obj.transform.localPosition = new Vector3( Left, NormalOrder ? heightNow - space : heightNow + space, 0);
                
                 if (NormalOrder)
                {
                     heightNow -= obj.GetComponent<RectTransform>().rect.size.y + space;
                }else
                {
                    heightNow += obj.GetComponent<RectTransform>().rect.size.y + space; 
                }
            }
        }
        
    }
   
}
