/*
 * Runs a guide sequence. play pauses the game world, moves the guide frame and plays a sound, and
 * page turning in the book stays locked until the frame's mover callback reports it is done. Each
 * page turn plays the same sound. When the book ends, the world is unpaused, onEndedEvent
 * listeners are notified and the guide object destroys itself.
 */
using UnityEngine;

public class GameGuideUI : MonoBehaviour {

    public delegate void onEnded();
    public event onEnded onEndedEvent;

    public UI_Mover uiGuideFrame;
    public UI_Book uiBook;
    public AudioPlayer audioPlayer;

    // Use this for initialization
    void Start () 
    {
        uiBook.onEndedEvent += _onEnded;
        uiBook.onTurnPageEvent += _onTurnPage;
        uiBook.pageLock = true;
        uiGuideFrame.register( _onPlayEnd, 1f, false );
    }

    // Update is called once per frame
    void Update ()
    {
	
	}


    public void play() 
    {
        GameWorldManager.instance.system.pause = true;
        uiGuideFrame.goTo();
        audioPlayer.playAudio( 0 );
    }

    /// <summary>
    /// Raises the ended event.
    /// </summary>
    private void _onEnded() 
    {
        GameWorldManager.instance.system.pause = false;
        if ( onEndedEvent != null ) 
        {
            onEndedEvent();
        }
        // Listeners run before Destroy is requested, so they are called while this object still
        // exists.
        Destroy( this.gameObject );
    }

    private void _onTurnPage( int idx ) 
    {
        audioPlayer.playAudio( 0 );
    }

    private void _onPlayEnd() 
    {
        uiBook.pageLock = false;
    }

}
