/*
 * Each time the panel is enabled, it rebuilds the grid of owned powerups: old children of
 * Stuffgrid are removed, and one PowerupPrefab is made per powerup with Owned above zero, bound
 * through Associated. It returns early until the Game catalog exists.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Listet die Powerups, die der Spieler besitzt, zur Auswahl vor dem Spiel
/// </summary>
public class UIPowerUpsActivate : MonoBehaviour
{
    public GameObject PowerupPrefab;
    public GameObject Stuffgrid;

    void OnEnable()
    {
        if (Game.Instance == null || Game.Instance.PowerUps == null)
        {
            return;
        }

        foreach (Transform child in Stuffgrid.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var pu in Game.Instance.PowerUps.Where(p => p.Owned > 0))
        {
            var b = Instantiate(PowerupPrefab);
            b.GetComponent<UIPowerUpsItemActivate>().Associated = pu;

            b.transform.SetParent(Stuffgrid.transform);
            // The scale is reset because SetParent keeps the world scale by default.
            b.transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
