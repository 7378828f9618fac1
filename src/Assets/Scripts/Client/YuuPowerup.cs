/*
 * Base class for powerups, whose game hooks do nothing by default. A subclass overrides only the
 * hooks it needs. The Manipulate methods take their value by ref, so an override changes it in
 * place, and an untouched value passes through unchanged.
 */
using UnityEngine;

namespace Assets.Scripts.Client {
    public abstract class YuuPowerup : YuuItem {
        protected YuuPowerup() {
        }

        public bool IsActive { get; set; }

        public PowerupScope Scope { get; set; }

        public virtual void LevelStarted() {
        }

        public virtual void LevelEnded() {
        }

        public virtual void CharacterDied() {
        }

        public virtual void EnemyBeaten(string name) {
        }

        public virtual void CameraCollected() {
        }

        public virtual void YuuroCollected() {
        }

        public virtual void ViewbotCollected() {
        }

        /// <summary>
        /// Example: an override doing newViews *= 2 turns 100 into 200 for the caller.
        /// </summary>
        public virtual void ManipulateAnyViews(ref double newViews) {
        }

        public virtual void ManipulateBotViews(ref double newViews) {
        }

        public virtual void ManipulateCamerasLost(ref int camerasLost) {
        }

        public virtual void ManipulateGoodieSpawnRate(GameObject item, ref float rate) {
        }

        public virtual void ManipulateJumpTime(ref float jumpTime) {
        }
    }
}
