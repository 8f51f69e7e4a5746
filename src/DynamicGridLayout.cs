/*
 * A grid layout whose cells divide the rect evenly into constraintCount columns and rows. The cell
 * size is recomputed on Awake and whenever the rect resizes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamicGridLayout : GridLayoutGroup
{
    private RectTransform rect;

    [ExecuteInEditMode]
    protected override void Awake()
    {
        rect = GetComponent<RectTransform>();
        // A 600×400 rect with constraintCount 3 gives cells of 200×133.3.
        cellSize = new Vector2(rect.rect.width / constraintCount, rect.rect.height / constraintCount);
        base.Awake();
    }

    [ExecuteInEditMode]
    protected override void OnRectTransformDimensionsChange()
    {
        // Fetches the RectTransform again if this callback runs before Awake has cached it.
        if (!rect)
        {
            rect = GetComponent<RectTransform>();
        }
        cellSize = new Vector2(rect.rect.width / constraintCount, rect.rect.height / constraintCount);
        base.OnRectTransformDimensionsChange();
    }
}
