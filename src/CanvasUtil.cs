/*
 * On Start, points the attached Canvas at the screen manager's background camera or its main
 * camera, as useBackgroundCamera chooses, and applies the serialized sorting order.
 */
using ToolkitUI.ScreenManagement;
using UnityEngine;

public class CanvasUtil : MonoBehaviour
{
    [SerializeField] private int SortingOrder;
    [SerializeField] private bool useBackgroundCamera;

    private void Start()
    {
        Canvas currentCanvas = GetComponent<Canvas>();
        currentCanvas.worldCamera = useBackgroundCamera ? MonoSingleton<ScreenManager>.Instance.BackgroundCamera : MonoSingleton<ScreenManager>.Instance.Camera;
        currentCanvas.sortingOrder = SortingOrder;
    }
}
