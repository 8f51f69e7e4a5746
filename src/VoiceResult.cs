/*
 * Turns recognized speech into a shot. Alternatives separated by '~' are tried in order, and the
 * first one matching a column letter A to J followed by a row number sends a ShootAtGridCell
 * message.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class VoiceResult : MonoBehaviour
{
    private void onActivityResult(string recognizedText)
    {
        string[] multipleText = recognizedText.Split('~');

        foreach (string text in multipleText)
        {
            Debug.LogErrorFormat("Result: {0}", text);

            Match lMatch = Regex.Match(text, @"^([a-jA-J])[- ]*([0-9]+)");

            if (lMatch.Success)
            {
                string lLetter = lMatch.Groups[1].Value;
                int lLetterID;
                switch (lLetter.ToUpper())
                {
                    case "A": lLetterID = 0; break;
                    case "B": lLetterID = 1; break;
                    case "C": lLetterID = 2; break;
                    case "D": lLetterID = 3; break;
                    case "E": lLetterID = 4; break;
                    case "F": lLetterID = 5; break;
                    case "G": lLetterID = 6; break;
                    case "H": lLetterID = 7; break;
                    case "I": lLetterID = 8; break;
                    case "J": lLetterID = 9; break;

                    default: continue;
                }

                // Rows are spoken from 1 to 10 and stored from 0 to 9: "C6" gives X 5 and Y 2,
                // "D10" gives X 9 and Y 3, and "A11" is skipped.
                int lNumber = int.Parse(lMatch.Groups[2].Value) - 1;

                if (lNumber < 0 || lNumber > 9)
                {
                    continue;
                }

                PlayLinkMessageShootAtGridCell lMessage = new PlayLinkMessageShootAtGridCell()
                {
                    X = lNumber,
                    Y = lLetterID
                };

                MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.ShootAtGridCell, lMessage);
                // Stops after the first valid alternative, so one result sends only one shot.
                break;
            }
        }
    }
}
