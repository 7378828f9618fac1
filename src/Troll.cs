/*
 * Re-enables the polygon collider when disabled, so it is active at the next enable.
 */
using UnityEngine;

public class Troll : MonoBehaviour 
{
    void OnDisable()
    {
        GetComponent<PolygonCollider2D>().enabled = true;
    }
}
