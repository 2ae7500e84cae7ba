/*
 * Drives one Light's intensity from the world light level, so the light dims as the world value
 * rises.
 */
using UnityEngine;

[AddComponentMenu("扩展组件/灯光组控制器")]
public class LightController : MonoBehaviour
{
    public int groupId;
    [HideInInspector]
    public float lightValue;

    Light m_light;

    public Light gameLight
    {
        get { return m_light; }
    }
	
	public void onGameTimeUpdate (float gameDeltaTime) 
    {
        if (m_light.enabled)
        {
            float val = lightValue - GameWorldManager.instance.worldLightValue;
            m_light.intensity = val < 0f ? 0f : val;
        }
	}

    void Awake()
    {
        m_light = GetComponent<Light>();
        // The authored intensity becomes the peak value. onGameTimeUpdate uses lightValue minus
        // worldLightValue: for example 1.0 − 0.3 gives 0.7, while 1.0 − 1.2 clamps to 0.
        lightValue = m_light.intensity;
        m_light.enabled = false;
    }

    
}
