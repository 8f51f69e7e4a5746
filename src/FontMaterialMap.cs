/*
 * Pairs the materials of two fonts, so a label's material can be swapped for its counterpart on
 * the other font.
 */
using TMPro;
using UnityEngine;
using System.Linq;
using System;
/// <summary>
/// used to map materials since we can't have font atlas in assetbundles :'(
/// </summary>
[System.Serializable]
public class FontMaterialPair
{
    public Material Left, Right;
}

[CreateAssetMenuAttribute()]
public class FontMaterialMap : ScriptableObject
{
    public TMP_FontAsset LeftFont, RightFont;
    public FontMaterialPair[] Pairs;

    /// <summary>
    /// Finds the pair whose entry on the label's font side has the label's shared material name and
    /// returns the opposite side, or null when no pair matches. For example, a RightFont label with
    /// material X yields the Left material of the pair whose Right is named X.
    /// </summary>
    public Material Map(TextMeshProUGUI label)
    {
        // font
        if(label.font != RightFont && label.font != LeftFont)
        {
            throw new InvalidOperationException("This Font is not part of this map");
        }
        
        // lookup materials
        bool IsRight = label.font == RightFont;
        FontMaterialPair pair = IsRight ? Pairs.FirstOrDefault(materialPair => materialPair.Right.name == label.fontSharedMaterial.name) : Pairs.FirstOrDefault(materialPair => materialPair.Left.name == label.fontSharedMaterial.name);

        if(pair == null)
        {
            return null;
        }

        return IsRight ? pair.Left :  pair.Right;
    }
}
