/*
 * Minimal button cell: a click sends ShootAtGridCell with its stored coordinates. The button
 * colour encodes the result: blue after Initialize, red for hit, white for miss, green for
 * revealed. A mine object is shown separately.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridCellView : MonoBehaviour
{
    [SerializeField] private Button Button = null;
    [SerializeField] private GameObject Mine = null;

    public int X { get; private set; }
    public int Y { get; private set; }

    private void Start()
    {
        Button.onClick.AddListener(() =>
        {
            PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.ShootAtGridCell, new
            PlayLinkMessageShootAtGridCell()
            {
                X = X,
                Y = Y
            });
        });
    }

    public void Initialize(int x, int y)
    {
        X = x;
        Y = y;
        Button.image.color = Color.blue;
    }

    /// <summary>
    /// A hit or miss also hides any mine marker.
    /// </summary>
    public void SetHit()
    {
        Button.image.color = Color.red;
        SetMined(false);
    }

    public void SetMiss()
    {
        Button.image.color = Color.white;
        SetMined(false);
    }

    public void SetRevealed()
    {
        Button.image.color = Color.green;
    }

    public void SetMined(bool value)
    {
        Mine.SetActive(value);
    }
}
