/*
 * Shows a story event and lets the player pick one of its results. open starts a coroutine that
 * loads the event's picture, fills the main panel and builds one button per eligible result.
 * Clicking a button hides the options and shows that result's text, and the result panel's close
 * button calls close, which raises onEndedEvent with the event and the chosen result. The event
 * and result stay in fields between these steps and are cleared by close or clear. m_overTime lets
 * clear discard a load still in flight, and two frames after a load is shown Update saves game
 * data and unloads unused assets.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class GameEventUI_Frame : MonoBehaviour
{

    /// <summary>
    /// Raised from close with the event that was shown and the result the player picked.
    /// </summary>
    public delegate void onEnded( EventData ed , EventResult result );
    public event onEnded onEndedEvent;

    /// <summary>
    /// The obj option.
    /// </summary>
    public GameEventUI_Option objOption;

    /// <summary>
    /// The main.
    /// </summary>
    public GameEventUI_Main uiMain;

    /// <summary>
    /// The result.
    /// </summary>
    public GameEventUI_Result uiResult;

    public GridLayoutGroup uiOptionsGrid;

    public RectTransform uiDamBoard;

    private AudioPlayer m_audio;
    private EventData m_ed;
    private EventResult m_result;
    /// <summary>
    /// Set false by open and true by clear; the loading coroutine checks it so a load finishing
    /// after clear does not show anything.
    /// </summary>
    private bool m_overTime;
    /// <summary>
    /// Frame countdown: positive means save-and-unload is pending, and zero means nothing is
    /// pending.
    /// </summary>
    private int m_releaseAsstesDelay;


    private void Awake()
    {
        m_audio = GetComponent<AudioPlayer>();
        // 注册关闭按钮回调
        EventTriggerListener.Get(uiResult.uiBtnClose.gameObject).onClick += delegate() 
        {
            close();
        };
    }


    private void Update()
    {
        if ( m_releaseAsstesDelay > 0 )
        {
            // With a start value of 2, the first Update after the load lowers it to 1 and the
            // second lowers it to 0 and runs the save and unload once.
            m_releaseAsstesDelay -= 1;
            if ( m_releaseAsstesDelay == 0 )
            {
                MainGame.instance.xml_saveGameData();
                Resources.UnloadUnusedAssets();
            }
        }
    }

    public void open( EventData ed ) 
    {
        m_ed = ed;
        m_overTime = false;

        uiResult.gameObject.SetActive( false );

        // Stops a load started by an earlier open, so an older picture cannot overwrite this
        // event's panel.
        StopAllCoroutines();
        StartCoroutine( LoadImage( ed ) );
        transform.SetAsLastSibling();
    }

    private IEnumerator LoadImage( EventData ed ) 
    {
        var www = new WWW( DataPathManager.eventData + "res/" + ed.id + ".jpg" );
        yield return www;

        // A load that finishes after clear was called is dropped here without touching the UI.
        if ( www.isDone && !m_overTime )
        {
            if ( www.error == null ) 
            {
                Texture2D tex = www.texture;
                // The sprite covers the whole texture with a centered pivot; if the load failed,
                // the panel gets text only and a null sprite.
                uiMain.set( Sprite.Create( tex , new Rect( 0 , 0 , tex.width , tex.height ) , new Vector2( 0.5f , 0.5f ) ) , ed.name , ed.authorName , ed.story );
            }
            else 
            {
                uiMain.set( null , ed.name , ed.authorName , ed.story );
            }

            _buildOptions( ed );

            uiDamBoard.gameObject.SetActive( true );
            uiMain.gameObject.SetActive( true );
            uiOptionsGrid.gameObject.SetActive( true );
            m_audio.playAudio( 1 );
            // Arms the countdown in Update so the save and asset unload run two frames after the
            // panel appears.
            m_releaseAsstesDelay = 2;
            www.Dispose();
        }
    }

    public void close() 
    {
        m_audio.playAudio( 1 );
        // Listeners get the event and result before both are cleared below.
        if ( onEndedEvent != null )
        {
            onEndedEvent( m_ed , m_result );
        }
        m_ed = null;
        m_result = null;
        uiMain.clear();
        uiMain.gameObject.SetActive( false );
        uiResult.gameObject.SetActive( false );
        uiDamBoard.gameObject.SetActive( false );
    }

    public void clear()
    {
        // Unlike close, this raises no event, also removes the option buttons and hides the grid,
        // and flags any pending load to be ignored.
        m_overTime = true;
        m_ed = null;
        m_result = null;
        uiMain.clear();
        uiMain.gameObject.SetActive( false );
        uiResult.gameObject.SetActive( false );
        uiDamBoard.gameObject.SetActive( false );
        var opts = uiOptionsGrid.GetComponentsInChildren<GameEventUI_Option>();
        foreach( var go in opts )
        {
            UnityEngine.Object.Destroy( go.gameObject );
        }
        uiOptionsGrid.gameObject.SetActive( false );
    }

    /// <summary>
    /// Called when [option clicked].
    /// </summary>
    /// <param name="er">Er.</param>
    private void _onOptionClicked( EventResult er ) 
    {
        // The chosen result is stored so close can pass it to onEndedEvent.
        var opts = uiOptionsGrid.GetComponentsInChildren<GameEventUI_Option>();
        foreach( var go in opts )
        {
            UnityEngine.Object.Destroy( go.gameObject );
        }

        m_audio.playAudio( 1 );
        uiOptionsGrid.gameObject.SetActive( false );
        uiResult.gameObject.SetActive( true );
        uiResult.set( er.name , er.author , er.text );
        m_result = er;
    }


    private void _buildOptions( EventData ed ) 
    {
        var opts = uiOptionsGrid.GetComponentsInChildren<GameEventUI_Option>();
        foreach ( var go in opts )
        {
            UnityEngine.Object.Destroy( go.gameObject );
        }

        // startPos is the first result index to show, and enabledCount is how many results passed
        // their conditions.
        int startPos = 0;
        int enabledCount = 0;
        List<bool> stateList = new List<bool>();
        List<string> descList = new List<string>();

        foreach( var rs in ed.resultList ) 
        {
            List<string> descRes = new List<string>();
            // checkConditions decides whether the result is enabled and fills descRes with
            // condition texts for the button.
            if ( rs.checkConditions( ref descRes ) )
            {
                stateList.Add( true );
                enabledCount++;
            }
            else 
            {
                stateList.Add( false );
            }

            string desc = string.Empty;
            foreach( var str in descRes )
            {
                // Each condition text gets a four-space prefix, so texts "A" and "B" become "    A
                // B".
                desc += "    " + str;
            }
            descList.Add( desc );
        }

        // 如果设置了忽略默认结果，则说明第一个结果是默认结果，应该忽略掉
        if ( ed.hideDefultResult || ed.resultType == EventResultShowType.OrderEnabledOne )
        {
            // Index 0 is skipped only when more than one result is enabled. For example, with
            // three enabled results the list starts at index 1 and the count drops to 2; with a
            // single enabled result nothing is skipped.
            if ( enabledCount > 1 )
            {
                enabledCount--;
                startPos = 1;
            }
        }

        switch( ed.resultType )
        {
            /// <summary> 全部展现 </summary>
            case EventResultShowType.All:
                // Every result gets a button, but disabled ones are built non-interactive and get
                // no click handler.
                for (int i = startPos; i < ed.resultList.Count; i++)
                {
                    var rs = ed.resultList[i];
                    var desc = descList[i];
                    var enabled = stateList[i];
                    var opt = _createOption( rs , desc , enabled );
                    opt.transform.SetParent( uiOptionsGrid.transform , false );

                    if (enabled)
                    {
                        // rs is declared inside the loop body, so each handler captures its own
                        // result.
                        EventTriggerListener.Get(opt.uiBtn.gameObject).onClick += delegate()
                        {
                            _onOptionClicked(rs);
                        };
                    }
                }
                break;
            /// <summary> 只展现满足条件的 </summary>
            case EventResultShowType.Enabled:
                for (int i = startPos; i < ed.resultList.Count; i++)
                {
                    var rs = ed.resultList[i];
                    var desc = descList[i];
                    var enabled = stateList[i];
                    if (enabled)
                    {
                        var opt = _createOption(rs, desc, enabled);
                        opt.transform.SetParent(uiOptionsGrid.transform, false);

                        EventTriggerListener.Get(opt.uiBtn.gameObject).onClick += delegate()
                        {
                            _onOptionClicked(rs);
                        };
                    }
                }
                break;
            /// <summary> 随即满足条件的一个 </summary>
            case EventResultShowType.RandomEnabledOne:
                // Picks a position among the enabled results after startPos. With an enabledCount
                // of 2, rand is 0 or 1, and the loop builds only the enabled result at that
                // position, then stops.
                int rand = UnityEngine.Random.Range(0 , enabledCount);
                int cur = 0;
                for (int i = startPos; i < ed.resultList.Count; i++)
                {
                    var rs = ed.resultList[i];
                    var desc = descList[i];
                    var enabled = stateList[i];
                    if (enabled)
                    {
                        if (cur++ == rand)
                        {
                            var opt = _createOption(rs, desc, enabled);
                            opt.transform.SetParent(uiOptionsGrid.transform, false);

                            // 注册结果点击回调
                            EventTriggerListener.Get(opt.uiBtn.gameObject).onClick += delegate()
                            {
                                _onOptionClicked(rs);
                            };
                            break;
                        }
                    }
                }
                break;
            /// <summary> 按顺序展现满足条件的一个 </summary>
            case EventResultShowType.OrderEnabledOne:
                
                // Only the first enabled result at or after startPos gets a button.
                for (int i = startPos; i < ed.resultList.Count; i++)
                {
                    var rs = ed.resultList[i];
                    var desc = descList[i];
                    var enabled = stateList[i];
                    if (enabled)
                    {
                        var opt = _createOption(rs, desc, enabled);
                        opt.transform.SetParent(uiOptionsGrid.transform, false);

                        EventTriggerListener.Get(opt.uiBtn.gameObject).onClick += delegate()
                        {
                            _onOptionClicked(rs);
                        };
                        break;
                    }
                }
                break;
        }
    }


    /// <summary>
    /// Instantiates the option prefab and fills it; the caller parents it to the grid and wires the
    /// click.
    /// </summary>
    private GameEventUI_Option _createOption( EventResult er , string desc , bool enabeld = true ) 
    {
		var opt = Instantiate( objOption ) as GameEventUI_Option;
        opt.set( er.idx , er.name , desc , enabeld );
		return opt;
    }

}
