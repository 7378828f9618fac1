/*
 * Flattens the object vertically by 0.05 each physics step down to zero; on disable it restores
 * normal scale and removes this component.
 */
using UnityEngine;

public class Shrink : MonoBehaviour
{
    void OnDisable()
    {
        transform.localScale = new Vector3(1, 1, 1);
        Destroy(this);
    }
    void FixedUpdate()
    {
        transform.localScale = new Vector3(1, Mathf.Max(0, transform.localScale.y - 0.05f), 1);
    }
}
