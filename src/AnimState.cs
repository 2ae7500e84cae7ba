/*
 * Wraps a GAFMovieClip on the same GameObject, exposing play, stop and pause, and passing the
 * clip's start-of-play notification to listeners added through registerEvent. Awake hooks the clip
 * and records its default target FPS, so the clip component must be present by then.
 */
using UnityEngine;
using GAF.Core;

public class AnimState : MonoBehaviour {
    public delegate void onStartPlay(AnimState anim);
    public delegate void onEndedPlay(AnimState anim);
    public SpriteRenderer       headSprite;
    public CharacterAnimator.FaceType faceType;

    public string               stateName;

    public AnimState            nextState;

    private event onStartPlay          _onStartEvent;
    private event onEndedPlay          _onEndedEvent;

    private GAFMovieClip        m_gaf;

    private uint                m_defaultFps;

    public bool isPlay { get { return m_gaf.isPlaying(); } }

    public void registerEvent(onStartPlay start, onEndedPlay end) {
        _onStartEvent += start;
        _onEndedEvent += end;
    }

    void Awake() {
        m_gaf = GetComponent<GAFMovieClip>();
        m_gaf.on_start_play += _onStart;
        m_defaultFps = m_gaf.settings.targetFPS;
    }
    public void start() {
        m_gaf.play();
    }
    public void stop() {
        m_gaf.stop();
    }
    public void pause() {
        m_gaf.pause();
    }
    public void changeHead(Sprite sp)
    { 
        headSprite.sprite = sp;
    }

    protected virtual void _onStart() {

    }
    protected virtual void _onStop() { }
    protected virtual void _onPause() { }

    /// <summary>
    /// This overload, taking the clip, is the one subscribed in Awake; it raises the start event
    /// and does not call the parameterless virtual _onStart.
    /// </summary>
    void _onStart(GAFInternal.Core.IGAFMovieClip gaf) {
        if (_onStartEvent != null) {
            _onStartEvent(this);
        }
    }

    void _onEnded(AnimState st) {
        if (_onEndedEvent != null) {
            _onEndedEvent(this);
        }
    }
}
