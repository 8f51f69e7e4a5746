/*
 * Caches the ShipGridImage found on this object or its parents.
 */
using UnityEngine;

public class ShipAnchor : MonoBehaviour
{
    private ShipGridImage ship;
    public ShipGridImage Ship { get { return ship; } }

    private void Awake()
    {
        ship = GetComponentInParent<ShipGridImage>();
    }
}
