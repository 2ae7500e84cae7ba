/*
 * Moves its GameObject along a polyline at a speed shaped by a curve, keeping its z unchanged.
 * move loads a path into MovePath, either starting a new run or splicing the new points into the
 * run in progress. The owner must then call update every frame, which advances the travelled
 * distance, finds the segment it falls in and places the object on that segment. Listeners
 * registered through registerEvent hear when a run starts or stops, when horizontal direction
 * flips, and when movement switches between level and sloped segments. halt or reaching the end
 * clears the path and returns to Idle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PathMovementController : MonoBehaviour
{

    public enum State
    {
        Idle,
        Move
    }

    public enum Effect
    {
        Constant,
        SlowFast,
        FastSlow,
        SlowFastSlow
    }

    [HideInInspector]
    public float speedRate = 1f;
    /// <summary>
    /// 启动与结束时的速度
    /// </summary>
    public float maxSpeed;
    /// <summary>
    /// 匀速运动时的速度
    /// </summary>
    public float minSpeed;

    public float maxBufferDist;
    

    /// <summary>
    /// Copied from m_state at every update, so writing it from outside has no effect on movement.
    /// </summary>
    public State state;
    public Effect effect;

    private State m_state;

    /// <summary>
    /// Stores points with a parallel lengths list in which lengths[0] is 0 and lengths[i] is the
    /// length from point i-1 to point i. totalDistance is their sum, and the distance of point i is
    /// the sum through lengths[i].
    /// </summary>
    public class MovePath
    {
        private float _totalDistance = 0;
        private List<Vector3> _points = new List<Vector3>();
        private List<float> _lengths = new List<float>();

        public float totalDistance { get { return _totalDistance; } }
        public List<float> lengths { get { return _lengths; } }
        public List<Vector3> points { get { return _points; } }

        /// <summary>
        /// Replaces the whole path; for example, (0,0),(3,0),(3,4) gives lengths 0, 3, 4 and a
        /// total of 7.
        /// </summary>
        public void set(Vector3[] points)
        {
            clear();
            _points.AddRange(points);
            _lengths.Add(0);
            for (int i = 1; i < _points.Count; i ++)
            {
                _lengths.Add((_points[i] - _points[i - 1]).magnitude);
                _totalDistance += _lengths[i];
            }
        }

        /// <summary>
        /// Keeps the points up to the start of the segment containing dist and appends the new
        /// points after them. With the path above and dist 5, the search stops at index 2, so
        /// (0,0),(3,0) remain and the total resets to 3; appending (6,4) adds a length of 5, for a
        /// total of 8. A dist beyond the total leaves the path unchanged, and dist must be above 0
        /// so index is at least 1.
        /// </summary>
        public void change(float dist, Vector3[] points)
        {
            if (dist > _totalDistance)
                return;

            int index = 0;
            float tmpDist = 0f;
            for (; index < _lengths.Count; index++)
            {
                tmpDist += _lengths[index];
                if (tmpDist >= dist)
                    break;
            }

            _points.RemoveRange(index, _points.Count - index);
            _points.AddRange(points);
            _totalDistance = tmpDist - _lengths[index];
            _lengths.RemoveRange(index, _lengths.Count - index);
            for (; index < _points.Count; index++)
            {
                _lengths.Add((_points[index] - _points[index-1]).magnitude);
                _totalDistance += _lengths[index];
            }
        }

        public void clear()
        {
            _totalDistance = 0;
            _points.Clear();  
            _lengths.Clear();  
        }

        /// <summary>
        /// idx为点的序号；返回序号对应点的累计距离；
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public float getDistance(int idx)
        {
            // Indexes past the end are clamped to the last point, so the result never exceeds
            // totalDistance; in the example, idx 1 gives 3 and idx 5 gives 7.
            if (idx >= _points.Count)
                idx = _points.Count - 1;

            float count = 0;
            for (int i = 0; i <= idx; i ++)
            {
                count += _lengths[i];
            }

            return count;
        }

        /// <summary>
        /// 和上面函数相反，返回对应点的序列
        /// </summary>
        /// <param name="dist"></param>
        /// <returns></returns>
        public int getPointIdx(float dist)
        {
            // Returns the first point whose cumulative distance exceeds dist, which is the end
            // point of the segment being travelled. Dist 5 gives 2, and dist 3 also gives 2
            // because the test is strictly greater. Since lengths[0] is 0, a non-negative dist
            // never returns 0, and a dist at or past the total returns -1.
            float count = 0;
            for (int i = 0; i < _points.Count; i ++)
            {
                count += _lengths[i];
                if (count > dist)
                    return i;
            }

            return -1;
        }
    }

    public delegate void onFlipDelegate(bool isRight);
    public delegate void onStartDelegate();
    public delegate void onStopDelegate();
    public delegate void onVerticalMovement(bool isVertical);
    private event onFlipDelegate _onFlipEvent;
    private event onStartDelegate _onStartEvent;
    private event onStopDelegate _onStopEvent;
    private event onVerticalMovement _onVerticalMovement;

    /// <summary>
    /// Alias for maxSpeed.
    /// </summary>
    public float velocity { get { return maxSpeed; } set { maxSpeed = value; } }

    private float m_travelDist = 0f;
    private float m_bufferDist = 0f;
    private bool m_bufferFlag = false;

    private MovePath m_path = new MovePath();
    public MovePath path { get { return m_path; } }

    private bool m_facingRight = true;
    private bool m_isVerticalMove = false;

    /// <summary>
    /// Must be called by the owner each frame with the elapsed time; this is not Unity's Update
    /// message.
    /// </summary>
    public void update(float deltaTime)
    {
        state = m_state;
        if (m_state == State.Move)
            _onMoving(deltaTime);
    }

    public void setFacingRight(bool isRight)
    {
        m_facingRight = isRight;
    }

    public void registerEvent(onFlipDelegate flip, onStartDelegate start, onStopDelegate stop, onVerticalMovement ver)
    {
        this._onFlipEvent += flip;
        this._onStartEvent += start;
        this._onStopEvent += stop;
        this._onVerticalMovement += ver;
    }

    /// <summary>
    /// 关键问题：用户下一节点的修改； 假设点中右侧另一个楼梯，而实际上刚到达第一个楼梯的一半的位置。双击时并为到达需转向的中间节点。
    ///           二次点击了另一个楼梯下一节点导致该问题。
    /// </summary>
    /// <param name="pathPoints"></param>
    public void move(Vector3[] pathPoints)
    {
        // While moving, a run that has not yet advanced gets its path replaced outright, while a
        // run already under way keeps its travelled distance and splices the new points in through
        // change. Either way the buffer is recalculated without firing the start event.
        if (m_state == State.Move)
        {
            if (m_travelDist == 0)
            {
                m_path.set(pathPoints);
            }
            else
            {
                m_path.change(m_travelDist, pathPoints);
            }

            _moveChanged();
        }
        else
        {
            m_path.set(pathPoints);
            _moveStart();
        }
    }

    /// <summary>
    /// 停止、并清除方法
    /// </summary>
    /// <param name="needNotifyOnEndEvent"></param>
    public void halt(bool needNotifyOnEndEvent = false)
    {
        // Ends the run when moving. Passing true also forces the end when idle, which clears state
        // and fires the stop event again.
        if (m_state == State.Move || needNotifyOnEndEvent)
        {
            _moveEnd();
        }
    }

    void _onMoving(float deltaTime)
    {
        // The current z is kept and reapplied to every new position, so the z of path points never
        // affects depth.
        float scale = transform.position.z;

        float speedRate = 0;

        // The curve rate is driven by progress and buffer, each as a fraction of the whole path;
        // Constant uses 1.
        switch (effect)
        {
            case Effect.Constant:
                speedRate = 1;
                break;
            case Effect.FastSlow:
                speedRate = Func.curve_fastSlow(m_travelDist / m_path.totalDistance, m_bufferDist / m_path.totalDistance);
                break;
            case Effect.SlowFast:
                speedRate = Func.curve_slowFast(m_travelDist / m_path.totalDistance, m_bufferDist / m_path.totalDistance);
                break;
            case Effect.SlowFastSlow:
                speedRate = Func.curve_slowFastSlow(m_travelDist / m_path.totalDistance, m_bufferDist / m_path.totalDistance);
                break;
        }
        // this.speedRate is the field and scales everything, while the bare speedRate is the local
        // curve rate, which blends from minSpeed at 0 to maxSpeed at 1. With minSpeed 1, maxSpeed
        // 3, field 1 and curve rate 0.5, speed is 1 + 2 × 0.5 = 2 per second, times deltaTime.
        float speed = (this.minSpeed * this.speedRate + (maxSpeed - minSpeed) * this.speedRate * speedRate) * deltaTime;

        m_travelDist = m_travelDist + speed;
        int idx = m_path.getPointIdx(m_travelDist);
      
        Vector3 tmpPos;
        if (idx != -1)
        {
            // idx is at least 1 here, so idx - 1 is the segment start. The position is that start
            // plus the unit direction times the distance already covered past it.
            Vector3 dir = m_path.points[idx] - m_path.points[idx - 1];
            Vector3 normalizedDir = dir.normalized;

            tmpPos = m_path.points[idx - 1] + normalizedDir * (m_travelDist - m_path.getDistance(idx - 1));
            tmpPos.z = scale;

            this.transform.position = tmpPos;
            
            if (_onFlipEvent != null)
            {
                // Flip fires only when the sign of x changes; a purely vertical segment leaves the
                // facing as it was.
                if (normalizedDir.x > 0 && !m_facingRight)
                {
                    _onFlipEvent.Invoke(m_facingRight = true);
                }
                else if (normalizedDir.x < 0 && m_facingRight)
                {
                    _onFlipEvent.Invoke(m_facingRight = false);
                }
            }

            if (m_isVerticalMove)
            {
                // A segment counts as level when its normalized y lies within ±0.001, and the
                // event fires only when this classification changes.
                if (normalizedDir.y < 0.001 && normalizedDir.y > -0.001)
                {
                    m_isVerticalMove = false;
                    if (_onVerticalMovement != null)
                    {
                        _onVerticalMovement.Invoke(m_isVerticalMove);
                    }
                }
            }
            else
            {
                if (normalizedDir.y > 0.001 || normalizedDir.y < -0.001)
                {
                    m_isVerticalMove = true;
                    if (_onVerticalMovement != null)
                    {
                        _onVerticalMovement.Invoke(m_isVerticalMove);
                    }
                }
            }
        }
        else
        {
            // Past the end of the path, facing is taken from the last segment, which needs at
            // least two points.
            Vector3 normalizedDir = (m_path.points[m_path.points.Count - 1] - m_path.points[m_path.points.Count - 2]).normalized;
            if (_onFlipEvent != null)
            {
                if (normalizedDir.x > 0 && !m_facingRight)
                {
                    _onFlipEvent.Invoke(m_facingRight = true);
                }
                else if (normalizedDir.x < 0 && m_facingRight)
                {
                    _onFlipEvent.Invoke(m_facingRight = false);
                }
            }
        }

        // Any overshoot is discarded by snapping to the final point before the run ends.
        if (m_travelDist >= m_path.totalDistance)
        {
            tmpPos = m_path.points[m_path.points.Count - 1];
            tmpPos.z = scale;
            transform.position = tmpPos;
            _moveEnd();
        }
    }

    #region move事件
    void _moveStart()
    {
        m_bufferFlag = true;
        m_state = State.Move;
        _onStart();

        if (this._onStartEvent != null)
        {
            this._onStartEvent.Invoke();
        }
    }

    /// <summary>
    /// Path, distance and state are reset before notifying, so a stop listener can call move to
    /// begin a fresh run.
    /// </summary>
    void _moveEnd()
    {
        m_path.clear();
        m_travelDist = 0;
        m_bufferFlag = false;
        m_state = State.Idle;

        if (_onStopEvent != null)
        {
            this._onStopEvent.Invoke();
        }
    }

    void _moveChanged()
    {
        _onStart();
    }

    /// <summary>
    /// The buffer is maxBufferDist capped at the path length, so maxBufferDist 2 on a path of 1.5
    /// gives 1.5. A minSpeed of 0 is permanently raised to 0.05, so a zero curve rate still
    /// advances the object.
    /// </summary>
    void _onStart()
    {
        m_bufferDist = maxBufferDist;

        if (m_path.totalDistance < m_bufferDist)
        {
            m_bufferDist = m_path.totalDistance;
        }

        if (minSpeed == 0)
            minSpeed = 0.05f;
    }
    #endregion
}
