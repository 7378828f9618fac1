/*
 * A character entry that extends YuuItem with social, image and sound data. Character uses
 * Animation to choose its animator state names and plays DeathSound on hits and on death.
 */
using UnityEngine;

namespace Assets.Scripts.Client {
    public class YuuCharacter : YuuItem {

        public string PromoLink {
            get; set;
        }

        /// <summary>
        /// A character counts as unlocked when at least one is owned.
        /// </summary>
        public bool IsUnlocked {
            get {
                return Owned > 0;
            }
        }

        public bool IsFollowed {
            get; set;
        }

        public string TwitterHandle {
            get; set;
        }

        public int FollowItemId {
            get; set;
        }

        public Sprite SadImage {
            get; set;
        }

        public Sprite MiniImage {
            get; set;
        }

        public AudioSource DeathSound {
            get; set;
        }

        public string Animation {
            // Maps Id to an animation prefix; an id that is not listed, such as 4, gives an empty
            // string, and Character then plays plain Run.
            get {
                return Id == 1 ? "Boy"
                    : Id == 2 ? "Girl"
                    : Id == 3 ? "Chris"
                    : Id == 7 ? "Bibi"
                    : Id == 8 ? "Iblali"
                    : Id == 9 ? "Rewi"
                    : Id == 10 ? "TC"
                    : string.Empty;
            }
        }
    }
}
