/*
 * On Awake, scales this object according to the camera's aspect. It uses 1.08 at 1.99 and above,
 * and 1.14 between 1.6 and 1.99; a 16:9 screen (1.78) falls in this range. Otherwise it uses 1.1.
 */
using ToolkitUI.ScreenManagement;
using UnityEngine;

public class DynamicGridScaler : MonoBehaviour
{
    void Awake()
    {
        if (MonoSingleton<ScreenManager>.Instance.Camera.aspect >= 1.99)
        {
            transform.localScale = new Vector3(1.08f, 1.08f, 1f);
        }
        else if (MonoSingleton<ScreenManager>.Instance.Camera.aspect > 1.6f && MonoSingleton<ScreenManager>.Instance.Camera.aspect < 1.99f)
        {
            transform.localScale = new Vector3(1.14f, 1.14f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(1.1f, 1.1f, 1f);
        }
    }
}
