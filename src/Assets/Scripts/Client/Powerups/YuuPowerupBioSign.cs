/*
 * Each beaten enemy adds a random 1000 to 4999 views times (cameras + 1); a roll of 2000 with 3
 * cameras gives 8000.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Client.Powerups {
    public class YuuPowerupBioSign : YuuPowerup {
        public override void EnemyBeaten(string name) {
            double bigGain = UnityEngine.Random.Range(1000, 5000) * (Game.Instance.CollectedCameras + 1d);
            Game.Instance.GatheredViews += bigGain;
            Game.Instance.LogGameEvent(GameEvent.GetViews, bigGain);
        }
    }
}
