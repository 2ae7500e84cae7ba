/*
 * Edits a TimePoint through age, season, hour and minute fields. An empty age stands for -1, and
 * the season dropdown's first option stands for season -1, so the dropdown index is season + 1.
 * check requires hour and minute, and a season whenever an age is given, before getValue parses
 * the fields.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLogic;

public class UI_TimePointInputter : MonoBehaviour {
    public InputField uiAge;
    public Dropdown uiSeason;
    public InputField uiHour;
    public InputField uiMinute;

    public virtual void clear() {
        uiAge.text = string.Empty;
        uiSeason.value = 0;
        uiHour.text = string.Empty;
        uiMinute.text = string.Empty;
    }

    /// <summary>
    /// Typed values are clamped to 0–23 and 0–59 every frame; text that is not a whole number is
    /// left as typed.
    /// </summary>
    void Update() {
        int hour;
        if (uiHour.text != string.Empty && int.TryParse(uiHour.text, out hour)) {
            if (hour < 0) {
                uiHour.text = "0";
            } else if (hour > 23) {
                uiHour.text = "23";
            }
        }

        int minute;
        if (uiMinute.text != string.Empty && int.TryParse(uiMinute.text, out minute)) {
            if (minute < 0) {
                uiMinute.text = "0";
            } else if (minute > 59) {
                uiMinute.text = "59";
            }
        }
    }

    public virtual bool check() {
        if (uiHour.text == string.Empty || uiMinute.text == string.Empty) {
            return false;
        }
        // For example, age "3" with the dropdown at 0 fails, while an empty age with the dropdown
        // at 0 passes, giving age -1 and season -1.
        if (uiAge.text != string.Empty && uiSeason.value == 0) {
            return false;
        }
        return true;
    }

    public virtual void getValue(ref TimePoint result) {
        // check does not test that the fields are numeric; int.Parse throws on text that is not a
        // whole number.
        result.age = uiAge.text == string.Empty ? -1 : int.Parse(uiAge.text);
        result.season = uiSeason.value - 1;
        result.hour = int.Parse(uiHour.text);
        result.minute = int.Parse(uiMinute.text);
    }
    public virtual void setValue(TimePoint data) {
        clear();
        uiAge.text = data.age == -1 ? string.Empty : data.age.ToString();
        uiSeason.value = data.season + 1;
        uiHour.text = data.hour.ToString();
        uiMinute.text = data.minute.ToString();
    }
}
