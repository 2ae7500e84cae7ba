/*
 * Opens a given URL through Unity's Application.OpenURL when open is called.
 */
using UnityEngine.UI;
using UnityEngine;
using GameLogic;

public class OpenWeb : MonoBehaviour
{
    void Start()
    {

    }
    void Update()
    {

    }
    public void open(string url)
    {
        Application.OpenURL(url);
    }
}
