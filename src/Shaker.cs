/*
 * Rocks the object about its z axis in a loop of totalTime seconds, adding an offset to the
 * rotation captured in Awake.
 */
using UnityEngine;
public class Shaker : MonoBehaviour
{
    public bool reverse = false;
    public float speed = 30;
    public float totalTime = 4;
    private float m_timer = 0;
    private Vector3 m_rot;

    void Awake()
    {
        m_rot = transform.localRotation.eulerAngles;
    }

    void Update()
    {
        m_timer += Time.deltaTime;

        Vector3 rotV = m_rot;
        Quaternion q;
        q = new Quaternion();
        float rotZ = 0;
        // Each quarter of the loop is one step: the offset goes from 0 to -speed, back to 0, to
        // +speed and back to 0. With the defaults of 30 and 4, the offset at 1.5 s is -15 degrees.
        float step = 0.25f * totalTime;
        if (m_timer >= totalTime)
        {
            // The frame that wraps the timer uses no offset.
            m_timer = 0;
        }
        else
        {
            if (m_timer >= 0.75f * totalTime)
            {
                rotZ = (1f - (m_timer - 0.75f * totalTime) / step) * speed;
            }
            else if (m_timer >= 0.5f * totalTime)
            {
                rotZ = (m_timer - 0.5f * totalTime) / step * speed;
            }
            else if (m_timer >= 0.25f * totalTime)
            {
                rotZ = -(1f - (m_timer - 0.25f * totalTime) / step) * speed;
            }
            else
            {
                rotZ = -m_timer / step * speed;
            }
            
        }
        if(reverse)
        {
            rotZ *= -1;
        }
        rotV.z += rotZ;
        q.eulerAngles = rotV;
        transform.localRotation = q;
    }
}
