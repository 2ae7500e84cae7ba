/*
 * A scene option that carries its id, label and remove button, and orders itself by sceneId so
 * managers can sort it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SceneOption : MonoBehaviour, System.IComparable<UI_SceneOption>
{
    public Text sceneName;
    public int sceneId;
    public Button removeBtn;

    public int value { get { return sceneId; } }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The call inside has an argument, so it resolves to Unity's Object.Destroy and removes the
    /// whole GameObject.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void setDestroyBtnActive(bool active)
    {
        removeBtn.gameObject.SetActive(active);
    }

    public int CompareTo(UI_SceneOption other)
    {
        // Ascending by id; a null other throws.
        return this.sceneId.CompareTo(other.sceneId);
    }
}
