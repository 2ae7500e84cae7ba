using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// An entry that a GameUI_TabGroup sorts under the tab named by its class tag.
    /// </summary>
    public interface ITabGroupItem
    {
        string classTag { get; }
        RectTransform rectTransform { get; }
    }
}
