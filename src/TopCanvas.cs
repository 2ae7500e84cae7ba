/*
 * Creates the TopCanvas prefab from Resources on first access and then returns that same instance.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLogic;

public class TopCanvas {
    private static Canvas m_canvas = null;
    public static Canvas canvas {
        get {
            if(m_canvas == null) {
                m_canvas = MonoBehaviour.Instantiate(Resources.Load<Canvas>("Prefabs/TopCanvas"));
            }
            return m_canvas;
        }
    }
}
