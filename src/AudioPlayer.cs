/*
 * Plays clips from an inspector-set list on one AudioSource, optionally after a per-clip delay or
 * after fading the current clip out. playAudio either ignores the request, switches at once
 * through _onNewClip, or starts a fade whose end calls _onNewClip with the queued index. Update
 * counts down the delay and the fade. It then writes the volume as clip volume times volumeRate
 * times volumeSystemRate each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AudioPlayer : MonoBehaviour
{
    private AudioSource m_audioSource;
    private float m_delayTimer;
    private float m_fadeOutTimer;
    private float m_fadeOutTime;
    private float m_currentMaxVolume;
    private float m_volume;
    public List<AudioData> audioClipList = new List<AudioData>();


    private float m_volumeRate = 1.0f;
    private float m_volumeSystemRate = 1.0f;

    /// <summary>
    /// Index of the clip queued behind a fade, or -1 when none is queued.
    /// </summary>
    private int m_next = -1;

    public float volumeRate
    {
        set { m_volumeRate = value; }
    }

    public float volumeSystemRate
    {
        set { m_volumeSystemRate = value; }
    }

    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
        if(m_audioSource == null)
        {
            m_audioSource = gameObject.AddComponent<AudioSource>();
        }
        m_audioSource.rolloffMode = AudioRolloffMode.Linear;
    }

    public AudioSource audioSource
    {
        get { return m_audioSource; }
    }
    
    private void Update()
	{
        if(m_delayTimer > 0.0f )
        {
			m_delayTimer -= Time.deltaTime;
            if(  m_delayTimer <= 0.0f )
			{
                m_delayTimer = 0.0f;
                m_audioSource.Play();
            }
        }

        _updateFadeOut();
		
        // Applied after the fade step so the faded volume takes effect in the same frame.
        m_audioSource.volume = m_volume * m_volumeRate * m_volumeSystemRate;
	}
    
    //-----------------------------------------
    //播放音效
    public bool playAudio(int idx, bool cut = false, float fadeOutTime = 0.0f)
    {
        if(idx >= audioClipList.Count)
        {
            return false;
        }

        // If the requested clip is already playing and cut is false, the call does nothing. Asking
        // for a different clip, or passing cut, with a fade time starts a fade and queues the
        // index, and a repeated request for the queued index does not restart the timer. Without a
        // fade time, or when nothing is playing (including during a start delay), the clip
        // switches at once.
        if (m_audioSource.isPlaying)
    	{
            if(m_audioSource.clip != audioClipList[idx].audioClip || cut == true)
            {
                //播放旧声音
                if(fadeOutTime > 0.0f)
                {
                    if(m_next != idx)//防止重复播放
                    {
                        m_fadeOutTimer = m_fadeOutTime = fadeOutTime;
                        m_next = idx;
                    }
                    return true;
                }
            }
            else
            {
                //播放相同的声音
                return true;
            }
        }
    
        _onNewClip(idx);
        return true;
    }
    public void stopAudio()
    {
        m_audioSource.Stop();
        m_audioSource.clip = null;
        m_fadeOutTimer = m_fadeOutTime = 0.0f;
        m_delayTimer = 0.0f;
        m_next = -1;
    }

    void _onNewClip(int idx)
    {
        // Clears any pending fade, delay and queued index so no earlier state carries over to the
        // new clip.
        stopAudio();
        
        m_audioSource.clip = audioClipList[idx].audioClip;
        m_audioSource.loop = audioClipList[idx].loop;
        m_volume = audioClipList[idx].volume;
        m_currentMaxVolume = m_volume;
        
        if (audioClipList[idx].delayTime > 0)
        {
            m_delayTimer = audioClipList[idx].delayTime;
        }
        else
        {
            m_audioSource.Play();
        }
    }
    void _updateFadeOut()
    {
        if (m_fadeOutTime <= 0.0f)
            return;

        m_fadeOutTimer -= Time.deltaTime;
        // Linear fade: with a fadeOutTime of 2 and 0.5 s elapsed, the volume is 1.5/2, or 75% of
        // the clip's volume.
        m_volume = m_fadeOutTimer / m_fadeOutTime * m_currentMaxVolume;

        if (m_fadeOutTimer <= 0)
        {
            _onNewClip(m_next);
        }
    }

    [System.Serializable]
    public class AudioData
    {
        public AudioClip audioClip = new AudioClip();
        public float volume = 1.0f;
        public float delayTime;
        public bool loop;
    }
}
