/*
 * Holds one shop or inventory entry: its id, texts, price, stock, owned count and image, plus
 * whether it can be bought.
 */
using UnityEngine;

namespace Assets.Scripts.Client {
    public class YuuItem {
        public YuuItem() {
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        public int Costs { get; set; }

        public int Available { get; set; }

        public int Owned { get; set; }

        public Sprite TitleImage { get; set; }

        /// <summary>
        /// Buyable when stock is positive; the item with Id 29 additionally needs a rewarded video
        /// to be available from Supersonic.Agent.
        /// </summary>
        public bool IsBuyable => Available > 0 && (Id != 29 || Supersonic.Agent.isRewardedVideoAvailable());
    }
}
