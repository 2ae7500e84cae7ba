/*
 * Edits a duration in minutes through year, season, hour and minute fields, with 60 minutes per
 * hour, 24 hours per season and 4 seasons per year. Empty fields count as zero when reading, and
 * zero parts are left empty when writing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TimeValueInputter : MonoBehaviour {
    public InputField uiCycleYear;
    public InputField uiCycleSeason;
    public InputField uiCycleHour;
    public InputField uiCycleMinute;

    public bool check() {
        return true;
    }

    public void clear() {
        uiCycleYear.text = string.Empty;
        uiCycleSeason.text = string.Empty;
        uiCycleHour.text = string.Empty;
        uiCycleMinute.text = string.Empty;
    }

    public void getValue(ref int time) {
        int cycleYear = uiCycleYear.text == string.Empty ? 0 : int.Parse(uiCycleYear.text);
        int cycleSeason = uiCycleSeason.text == string.Empty ? 0 : int.Parse(uiCycleSeason.text);
        int cycleHour = uiCycleHour.text == string.Empty ? 0 : int.Parse(uiCycleHour.text);
        int cycleMinute = uiCycleMinute.text == string.Empty ? 0 : int.Parse(uiCycleMinute.text);

        // Example: year 1, season 2, hour 3, minute 4 gives 4 + 180 + 2880 + 5760 = 8824.
        time = cycleMinute + cycleHour * 60 + cycleSeason * (24 * 60) + cycleYear * (24 * 60) * 4;
    }
    /// <summary>
    /// Fractional fields are accepted here; hour "1.5" alone gives 90.
    /// </summary>
    public void getValue(ref double time) {
        double cycleYear = uiCycleYear.text == string.Empty ? 0 : double.Parse(uiCycleYear.text);
        double cycleSeason = uiCycleSeason.text == string.Empty ? 0 : double.Parse(uiCycleSeason.text);
        double cycleHour = uiCycleHour.text == string.Empty ? 0 : double.Parse(uiCycleHour.text);
        double cycleMinute = uiCycleMinute.text == string.Empty ? 0 : double.Parse(uiCycleMinute.text);

        time = cycleMinute + cycleHour * 60 + cycleSeason * (24 * 60) + cycleYear * (24 * 60) * 4;
    }

    public void setValue(int time) {
        clear();
        uiCycleYear.text = string.Empty;
        uiCycleSeason.text = string.Empty;
        // Reverses the int getValue: 8824 gives minute 4, leaving 147 hours; hour 3, leaving 6
        // seasons; season 2, leaving year 1.
        int decimals = time % 60;
        uiCycleMinute.text = decimals == 0 ? string.Empty : decimals.ToString();
        int integer = time / 60;
        decimals = integer % 24;
        uiCycleHour.text = decimals == 0 ? string.Empty : decimals.ToString();
        integer /= 24;
        decimals = integer % 4;
        uiCycleSeason.text = decimals == 0 ? string.Empty : decimals.ToString();
        integer /= 4;
        uiCycleYear.text = integer == 0 ? string.Empty : integer.ToString();
    }
}
