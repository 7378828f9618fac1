/*
 * A room counts as unlocked once at least one is owned.
 */
using UnityEngine;

namespace Assets.Scripts.Client {
    public class YuuRoom : YuuItem {
        public YuuRoom() {
        }

        public bool IsUnlocked => Owned > 0;

        public Sprite Background { get; set; }
    }
}
