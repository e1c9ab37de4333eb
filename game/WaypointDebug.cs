/*
 * Holds a radius and a color for waypoint markers and has no behaviour of its own.
 */
using UnityEngine;

public class WaypointDebug : MonoBehaviour
{
    public float radius = 0.8f;
    public Color color = Color.magenta;
}
