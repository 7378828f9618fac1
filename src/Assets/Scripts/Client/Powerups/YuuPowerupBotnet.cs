/*
 * Doubles the spawn rate of items whose name contains Viewbot, but only once more than two cameras
 * are collected.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Client.Powerups {
    public class YuuPowerupBotnet : YuuPowerup {
        public override void ManipulateGoodieSpawnRate(GameObject item, ref float rate) {
            if (item.name.Contains("Viewbot") && Game.Instance.CollectedCameras > 2) {
                rate = rate * 2;
            }
        }
    }
}
