/*
 * Shows or hides a lock object and reads the locked state directly from that object's active flag.
 */
using GarraRel.UI;
using UnityEngine;
using UnityEngine.UI;

public class SkinToggle : MonoBehaviour
{
    [SerializeField] private GameObject Lock;

    public bool isLocked => Lock.activeSelf;

    public void SetLockedState(bool locked)
    {
        Lock.SetActive(locked);
    }
}
