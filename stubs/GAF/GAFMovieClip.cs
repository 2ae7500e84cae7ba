// Stand-in for the GAF player: GAFMovieClip, a clip of frameCount frames played at settings.targetFPS. It advances with
// the frames (Update) and stops by itself when its last frame has played.
using System;
using UnityEngine;
using GAFInternal.Core;

namespace GAF.Core
{
    [Serializable]
    public class GAFMovieClipSettings
    {
        public uint targetFPS = 30;
    }

    public class GAFMovieClip : MonoBehaviour, IGAFMovieClip
    {
        public GAFMovieClipSettings settings = new GAFMovieClipSettings();
        public int frameCount = 10;

        /// <summary>Raised each time play() starts the clip.</summary>
        public event Action<IGAFMovieClip> on_start_play;

        private bool m_playing;
        private float m_time;

        private bool ended { get { return m_time * settings.targetFPS >= frameCount; } }

        public bool isPlaying() { return m_playing; }

        /// <summary>Plays on from where it was paused; an ended clip starts again from its first frame.</summary>
        public void play()
        {
            if (m_playing) return;
            if (ended) m_time = 0;
            m_playing = true;
            if (on_start_play != null) on_start_play(this);
        }

        public void pause() { m_playing = false; }

        public void stop()
        {
            m_playing = false;
            m_time = 0;
        }

        private void Update()
        {
            if (!m_playing) return;
            m_time += Time.deltaTime;
            if (ended) m_playing = false;
        }
    }
}
