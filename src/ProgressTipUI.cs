/*
 * Shows an icon, text and slider that stay fully visible for MaxExistTime seconds, fade out over
 * MaxFadeTime, then raise onDestroyEvent and destroy themselves. Every SetSliderValue restarts
 * both timers.
 */
using UnityEngine;
using UnityEngine.UI;
public class ProgressTipUI : MonoBehaviour
{
    public float MaxExistTime;
    public float MaxFadeTime;
    public Image uiIcon;
    public Text uiDesc;
    public Slider uiSlider;

    private float ExistTime;
    private float FadeTime;
    private CanvasGroup Cgp;
    private object m_obj;

    public delegate void onDestroy(ProgressTipUI tip);
    public event onDestroy onDestroyEvent;

    public object obj
    {
        get
        {
            return m_obj;
        }
    }

    void Start()
    {
        RefreshTime();
        Cgp = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        // While ExistTime runs, FadeTime stays at MaxFadeTime, so alpha stays at 1.
        if (ExistTime >= 0)
        {
            ExistTime -= Time.deltaTime;
        }
        else
        {
            FadeTime -= Time.deltaTime;
            if (FadeTime < 0)
            {
                if (onDestroyEvent != null)
                {
                    // The event fires before destruction so the manager can drop its key first.
                    onDestroyEvent(this);
                }
                Destroy(transform.gameObject);
            }
        }
        // Alpha follows the fade time left: with MaxFadeTime 2 and 1 second remaining, alpha is
        // 0.5.
        Cgp.alpha = FadeTime / MaxFadeTime;
    }

    private void RefreshTime()
    {
        ExistTime = MaxExistTime;
        FadeTime = MaxFadeTime;
    }

    public void SetInitValue(Sprite Icon, string Desc, float Percent, object obj)
    {
        uiIcon.sprite = Icon;
        uiDesc.text = Desc;
        SetSliderValue(Desc, Percent);
        m_obj = obj;
    }

    public void SetSliderValue(string Desc, float Percent)
    {
        uiDesc.text = Desc;
        uiSlider.value = Percent;
        RefreshTime();
    }
}
