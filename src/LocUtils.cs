/*
 * Fills TextMeshPro labels with localized text and formats numbers and durations for display; both
 * digit formatters share one static NumberFormatInfo that groups thousands with a space.
 */
using I2.Loc;
using System;
using System.Globalization;
using TMPro;

public class LocUtils
{
    /// <summary>
    /// Falls back in two steps: a null or empty ID shows aPlaceholder, and an ID whose translation
    /// is null or empty shows the ID itself.
    /// </summary>
    public static void SetTextFromLoc(TextMeshProUGUI aLabel, string aLocId, string aPlaceholder = "Loc Missing!!!")
    {
        // Phrase ID visibility
        if (!string.IsNullOrEmpty(aLocId))
        {
            // Translation availability
            if (!string.IsNullOrEmpty(ScriptLocalization.Get(aLocId)))
            {
                aLabel.text = ScriptLocalization.Get(aLocId);
            }
            else
            {
                // Display Loc ID if no translation exists
                aLabel.text = aLocId;
            }
        }
        else
        {
            aLabel.text = aPlaceholder;
        }
    }

    public static void FormatDigitSeparation(TextMeshProUGUI aLabel, int aNumber, String aPrefix = "", String aSuffix = "")
    {
        // For example, 1234567 with prefix "x" gives "x1 234 567"; "#,0" still prints a single 0
        // for zero.
        aLabel.text = aPrefix + aNumber.ToString("#,0", mDigitFormat) + aSuffix;
    }

    public static String FormatDigitSeparation(long aNumber)
    {
        return aNumber.ToString("#,0", mDigitFormat);
    }

    public static string GetRemainingTime(long aTime)
    {
        String timer = String.Empty;

        TimeSpan time = TimeSpan.FromMilliseconds(aTime);

        // aTime is in milliseconds and at most two units are shown: 3,720,000 gives "1h 2m",
        // 3,600,000 gives "1h", 65,000 gives "1m 5s". Hours excludes whole days, so 25 hours gives
        // "1h".
        if (time.Hours > 0)
        {
            if (time.Minutes > 0)
            {
                timer = String.Format("{0}h {1}m", time.Hours.ToString("0"), time.Minutes.ToString("0"));
            }
            else
            {
                timer = String.Format("{0}h", time.Hours.ToString("0"));
            }
        }
        else if (time.Minutes > 0)
        {
            timer = String.Format("{0}m {1}s", time.Minutes.ToString("0"), time.Seconds.ToString("0"));
        }
        else
        {
            timer = String.Format("{0}s", time.Seconds.ToString("0"));
        }

        return timer;
    }

    static private NumberFormatInfo mDigitFormat = new NumberFormatInfo() { NumberGroupSeparator = " " };
}
