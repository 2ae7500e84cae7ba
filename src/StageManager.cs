/*
 * An abstract manager that holds Stage components found on its direct children, keyed by class
 * name, and keeps exactly one of them active. init must run first: it finds a Canvas, runs the
 * subclass hook, initialises and hides every child stage, then enters defaultStage. A stage change
 * fires the "before" event and makes the old stage leave, which restores its canvas order and
 * deactivates it. It then activates the new stage one sorting order above the manager's canvas and
 * fires the "changed" event. update, pause, resume and quit forward to the subclass hooks and to
 * the current stage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class StageManager : MonoBehaviour
{
    /// <summary>
    /// A stage needs a Canvas on itself or a child; that canvas's sortingOrder is raised while the
    /// stage is entered and restored when it leaves.
    /// </summary>
    public abstract class Stage : MonoBehaviour
    {
        /// <summary>
        /// The name is the runtime class name, so two stages of the same class share one key in the
        /// manager's dictionary.
        /// </summary>
        public String sName { get { return GetType().Name; } }
        public int level { get { return m_canvas.sortingOrder; } }

        protected Canvas m_canvas;
        protected int m_defaultLevel;

        protected Stage() { }

        /// <summary>
        /// Fails before calling the hook if no Canvas is found; otherwise it records the canvas's
        /// starting order for leave() to restore.
        /// </summary>
        public bool init()
        {
            m_canvas = GetComponentInChildren<Canvas>();
            if (m_canvas == null)
            {
                Debug.LogError("no canvas! :" + sName);
                return false;
            }
            m_defaultLevel = m_canvas.sortingOrder;
            return _onInit();
        }

        public void release()
        {
            _onRelease();
            Destroy(this.gameObject);
        }

        /// <summary>
        /// The stage is drawn one order above the caller's level; for example, a manager canvas at
        /// 10 puts the stage at 11.
        /// </summary>
        public void enter(int level)
        {
            this.gameObject.SetActive(true);
            m_canvas.sortingOrder = level + 1;
            _onEnter();
        }

        /// <summary>
        /// The order is restored and _onLeave runs before the object is deactivated, so the hook
        /// still sees an active object.
        /// </summary>
        public void leave()
        {
            m_canvas.sortingOrder = m_defaultLevel;
            _onLeave();
            this.gameObject.SetActive(false);
        }

        public void update(float deltaTime)
        {
            _onUpdate(deltaTime);
        }
        public void pause()
        {
            _onPause();
        }
        public void resume()
        {
            _onResume();
        }
        public void quit()
        {
           _onQuit();
        }

        protected abstract bool _onInit();
        protected abstract void _onRelease();
        protected abstract void _onEnter();
        protected abstract void _onLeave();
        protected abstract void _onUpdate(float deltaTime);
        protected abstract void _onPause();
        protected abstract void _onResume();
        protected abstract void _onQuit();
    }

    public abstract String sName { get; }
    public int level { get { return m_canvas.sortingOrder; } }
    public Stage currentStage { get { return m_currentStage; } }

    public Stage defaultStage;

    public delegate void beforeStageChangeDelegate();
    public delegate void onStageChangedDelegate();

    event beforeStageChangeDelegate _beforeStageChangeEvent;
    event onStageChangedDelegate _onStageChangedEvent;

    /// <summary>
    /// Adding the same pair twice makes both events fire twice; each release call removes one copy.
    /// </summary>
    public void registerStageChangeEvent(beforeStageChangeDelegate bs, onStageChangedDelegate os)
    {
        _beforeStageChangeEvent += bs;
        _onStageChangedEvent += os;
    }

    public void releaseStageChangeEvent(beforeStageChangeDelegate bs, onStageChangedDelegate os)
    {
        _beforeStageChangeEvent -= bs;
        _onStageChangedEvent -= os;
    }

    /// <summary>
    /// Stages are compared by class name, not by reference. A null stage throws as soon as its
    /// members are read.
    /// </summary>
    public bool changeStage(Stage stage)
    {
        if (m_currentStage != null)
        {
            // Re-entering the current stage returns false and fires no events.
            if (m_currentStage.sName == stage.sName)
            {
                Debug.Log(stage.sName + " is current stage!");
                return false;
            }
            // The before-event fires while the old stage is still active, before leave().
            if (_beforeStageChangeEvent != null)
                _beforeStageChangeEvent();

            m_currentStage.leave();
        }
        else
        {
            // The before-event fires even with no current stage, so listeners also see the first
            // change made by init.
            if (_beforeStageChangeEvent != null)
                _beforeStageChangeEvent();
        }

        m_currentStage = stage;
        // The new stage is placed relative to the manager's canvas order, not its own default.
        m_currentStage.enter(m_canvas.sortingOrder);

        if (_onStageChangedEvent != null)
            _onStageChangedEvent();

        return true;
    }

    /// <summary>
    /// Only stages registered during init can be found here, by class name.
    /// </summary>
    public bool changeStage(string name)
    {
        Stage stage;
        bool ret = m_stages.TryGetValue(name, out stage);
        if (!ret)
        {
            Debug.Log("not found " + name + "!");
            return false;
        }
        return changeStage(stage);
    }


    public bool init()
    {
        // Order matters: canvas, then subclass hook, then child stages, then default stage; any
        // failure stops with false.
        m_canvas = GetComponentInChildren<Canvas>();
        if (m_canvas == null)
        {
            Debug.LogError("no canvas! :" + sName);
            return false;
        }
        m_defaultLevel = m_canvas.sortingOrder;

        if (!_onInit())
        {
            Debug.LogError("Initialize failed! :in " + sName);
            return false;
        }

		// Only direct children are scanned. Each stage's init result is ignored, and each stage is
		// deactivated until entered.
		for (int i = 0; i < transform.childCount; ++i)
		{
			Stage stage = transform.GetChild(i).GetComponent<Stage>();
			if (stage != null)
			{
				m_stages[stage.sName] = stage;
				stage.init();
				stage.gameObject.SetActive(false);
			}
		}

		// defaultStage is entered directly by reference, so the name lookup plays no part here.
		if (defaultStage == null)
		{
			Debug.LogError("DefaultStage is null! :in " + sName);
			return false;
		}
			
		if (!changeStage(defaultStage))
		{
			Debug.LogError("DefaultStage is wrong! :in " + sName);
			return false;
		}
		return true;
    }

	public  void release()
    {
        // Stages are released, which destroys their game objects, before the subclass's own
        // release hook runs; the dictionary and current stage are left as they were.
        foreach (Stage stage in m_stages.Values)
        {
            stage.release();
        }
        _onRelease();
    }

    public void update( float deltaTime)
    {
        // The manager's hook runs before the stage's, and the stage is skipped when none is
        // current.
        _onUpdate(deltaTime);
        if (m_currentStage != null)
            m_currentStage.update(deltaTime);
    }

    public void pause()
    {
        // Unlike update, pause, resume and quit read m_currentStage without a check, so they need
        // a stage to have been entered.
        _onPause();
        m_currentStage.pause();
    }

    public void resume()
    {
        _onResume();
        m_currentStage.resume();
    }

    public void quit()
    {
        // Quit runs stage first and manager second, the reverse of pause and resume.
        m_currentStage.quit();
        _onQuit();
	}

	protected StageManager() { }


    protected abstract bool _onInit();
    protected abstract void _onRelease();
    protected abstract void _onUpdate(float deltaTime);
    protected abstract void _onPause();
    protected abstract void _onResume();
    protected abstract void _onQuit();

    protected Dictionary<String, Stage> m_stages = new Dictionary<string, Stage>();

    protected int m_defaultLevel;
    protected Stage m_currentStage;
    protected Canvas m_canvas;
}
