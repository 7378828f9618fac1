/*
 * When enabled, picks one goodie by weighted chance and spawns it as a child named Goodie at a
 * random spawn point, and destroys it again on disable.
 */
using System;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Client;

public class SpawnGoodie : MonoBehaviour
{
    public Transform[] SpawnPoints;
    public GameObject[] PossibleItems;
    /// <summary>
    /// Rates line up with PossibleItems by index, so this array needs at least as many entries.
    /// </summary>
    [Range(0, 1)]
    public float[] PossibleSpawnRates;

    Game game;

    void Start()
    {
        game = FindObjectOfType<Game>();
    }

    void OnEnable()
    {
        if (game == null)
        {
            game = FindObjectOfType<Game>();
        }

        Vector3 spawnpt;
        // With no spawn points the goodie appears at this object's position.
        if (SpawnPoints.Length == 0)
        {
            spawnpt = transform.position;
        }
        else
        {
            spawnpt = SpawnPoints[UnityEngine.Random.Range(0, SpawnPoints.Length)].position;
        }

        var trans = transform.FindChild("Goodie");
        // An existing Goodie child blocks a second spawn.
        if (trans == null && PossibleItems.Length > 0)
        {
            // Items whose name contains Yuuro are dropped while game.YuuroPool is not above zero;
            // the original index is kept so each item still finds its own rate.
            var possibles = PossibleItems.Select((it, index) => new { It = it, Index = index })
                                         .Where(p => !p.It.name.Contains("Yuuro") || game.YuuroPool > 0).Select(p =>
                                                                                     {
                                                                                         var it = p.It;
                                                                                         float rate = PossibleSpawnRates[p.Index];
                                                                                         // Active power-ups can change each rate by reference
                                                                                         // before it becomes a range.
                                                                                         foreach (var pu in game.ActivePowerUps) { pu.ManipulateGoodieSpawnRate(it, ref rate); }
                                                                                         var chance = new Chance();
                                                                                         chance.ChanceLow = 0;
                                                                                         chance.ChanceHigh = rate;
                                                                                         chance.Item = it;
                                                                                         return chance;
                                                                                     }).ToList();

            if (possibles.Count > 0)
            {
                // Turns rates into back-to-back ranges: rates 0.5, 0.2 and 0.3 give [0,0.5),
                // [0.5,0.7) and [0.7,1.0), so each item's chance matches its share of the total.
                for (int i = 1; i < possibles.Count; i++)
                {
                    possibles[i].ChanceLow = possibles[i - 1].ChanceHigh;
                    possibles[i].ChanceHigh += possibles[i].ChanceLow;
                }

                float spawnThis = UnityEngine.Random.Range(0, possibles.Last().ChanceHigh);
                // The item whose range holds the random value is spawned.
                var thingToSpawn = possibles.First(a => a.ChanceLow <= spawnThis && a.ChanceHigh > spawnThis);

                var go = Instantiate(thingToSpawn.Item);
                go.name = "Goodie";
                go.transform.parent = transform;
                go.transform.position = spawnpt;
            }
        }
    }

    void OnDisable()
    {
        var his = transform.FindChild("Goodie");
        if (his != null)
        {
            Destroy(his.gameObject);
        }
    }

    class Chance
    {
        public float ChanceLow;
        public float ChanceHigh;
        public GameObject Item;
    }
}
