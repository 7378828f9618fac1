/*
 * Rebuilds the achievement list each time the panel is enabled. It groups
 * Game.Instance.Achievements by Group and chooses which entries of each group to show. It then
 * creates one UIAchievementRow prefab per chosen achievement under Stuffgrid.
 */
using System.Linq;
using UnityEngine;
using Assets.Scripts.Client;

public class UIAchievements : MonoBehaviour
{
    public GameObject AchievementPrefab;
    public GameObject Stuffgrid;

    void OnEnable()
    {
        if (Game.Instance == null || Game.Instance.Achievements == null)
        {
            return;
        }

        // Existing rows are removed before rebuilding, so repeated enables do not stack
        // duplicates.
        foreach (Transform child in Stuffgrid.transform)
        {
            Destroy(child.gameObject);
        }

        var achievements = Game.Instance.Achievements
                                .GroupBy(ach => ach.Group).SelectMany(grp =>
                                {
                                    // Group -1 holds standalone achievements, and all of them are
                                    // listed.
                                    if (grp.Key == -1)
                                    {
                                        return grp.AsEnumerable();
                                    }

                                    // Other groups behave as chains: the leading unlocked entries
                                    // are shown, plus the first locked one as the next goal. For
                                    // example, the states unlocked, unlocked, locked, locked show
                                    // three rows. An unlocked entry that comes after a locked one
                                    // is not shown.
                                    return grp.TakeWhile(ach => ach.IsUnlocked).Concat(grp.SkipWhile(ach => ach.IsUnlocked).Take(1));
                                }).ToList();

        foreach (var ach in achievements)
        {
            var b = Instantiate(AchievementPrefab);
            var c = b.GetComponent<UIAchievementRow>();
            c.Achievement = ach;

            b.transform.SetParent(Stuffgrid.transform);
            // Reparenting under a layout grid can change the scale, so the scale is reset to 1.
            b.transform.localScale = new Vector3(1, 1, 1);
        }
    }
}
