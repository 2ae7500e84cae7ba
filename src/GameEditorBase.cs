/*
 * Abstract base for editor panels. Subclasses supply load, save, check and clear, while this class
 * opens the panel, clears it and reports results through onSavedEvent and onCancelEvent. While the
 * object is active, holding Left Ctrl and pressing S saves each frame the key goes down, and
 * Escape cancels.
 */
using UnityEngine;
using GameLogic;

public abstract class GameEditorBase : MonoBehaviour
{
    public delegate void onCancel();
    public delegate void onSaved(IEditableData ed);

    public event onCancel onCancelEvent;
    public event onSaved onSavedEvent;

    protected LogicNodeManager m_nodeManager;

    void Start()
    {
        // The manager is fetched in Start, so it is not set before the first frame of the panel.
        m_nodeManager = LogicNodeManager.instance;
        _onStart();
    }

    // Update is called once per frame
    void Update()
    {
        if (gameObject.activeSelf)
        {
            // Escape is only checked when Left Ctrl is not held.
            if (Input.GetKey(KeyCode.LeftControl))
            {
                if (Input.GetKeyDown(KeyCode.S))
                {
                    saveData();
                }
            }

            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                cancel();
            }
        }

        _onUpdate();
    }

    protected abstract bool _loadData(IEditableData data, object extData = null);
    protected abstract IEditableData _saveData();

    public abstract bool check();
    public abstract void clear();

    protected virtual void _onStart() { }
    protected virtual void _onUpdate() { }

    public void open_create()
    {
        gameObject.SetActive(true);
        clear();
    }

    /// <summary>
    /// Always clears before loading; the return value is the subclass's load result.
    /// </summary>
    public bool open_load(IEditableData data, object extData = null)
    {
        gameObject.SetActive(true);
        clear();
        return _loadData(data, extData);
    }

    /// <summary>
    /// A null from _saveData means nothing valid to save, so no event is raised and false is
    /// returned.
    /// </summary>
    public bool save()
    {
        IEditableData result = _saveData();
        if (result != null)
        {
            if (onSavedEvent != null)
                onSavedEvent(result);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same save path as save but without a result; the keyboard shortcut uses this one.
    /// </summary>
    public void saveData()
    {
        IEditableData result = _saveData();
        if (result == null)
        {
            return;
        }
        if (result != null && onSavedEvent != null)
            onSavedEvent(result);
    }

    public void cancel()
    {
        // Listeners are told before the panel is deactivated.
        if (onCancelEvent != null)
            onCancelEvent();
        gameObject.SetActive(false);
    }
}
