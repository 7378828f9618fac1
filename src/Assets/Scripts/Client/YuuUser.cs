/*
 * Fills a user's account from a server response dictionary and persists the basic fields in
 * PlayerPrefs. ParseFromDictionary also updates shared state on Game.Instance. That covers item
 * prices and stock, the ad item, newly created shop items, achievement progress and the info box.
 * Load and Save read and write the same PlayerPrefs keys. Disconnect resets to the same defaults
 * Load uses, clears ownership on every item, and then calls Save so the reset persists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Network;
using UnityEngine;

namespace Assets.Scripts.Client {
    public class YuuUser {
        public YuuUser() {
        }

        public long Id { get; set; }

        public bool IsConnected { get; set; }

        public bool IsConnecting { get; set; }

        public string HashToken { get; set; }

        public long TwitterId { get; set; }

        public string DisplayName { get; set; }

        public int Yuuros { get; set; }

        public Texture2D ProfilePicture { get; set; }

        public int SelectedCharacterId { get; set; }

        public int SelectedRoomId { get; set; }

        /// <summary>
        /// Does nothing for a null dictionary or one without "uid". Otherwise the keys read below
        /// must be present; a missing key or a non-numeric value makes a lookup or Parse throw
        /// partway through, leaving earlier fields already updated.
        /// </summary>
        public void ParseFromDictionary(IDictionary dictionary) {
            if(dictionary == null || !dictionary.Contains("uid"))
                return;

            Game g = Game.Instance;

            Id = long.Parse(dictionary["uid"].ToString());
            HashToken = dictionary["hash_token"].ToString();
            Yuuros = int.Parse(dictionary["credits"].ToString());

            // The nested user object supplies the display name and Twitter id.
            var user = dictionary["user"] as IDictionary;

            DisplayName = user["screen_name"].ToString();
            TwitterId = long.Parse(user["twitterid"].ToString());

            //Handle ad
            var adsAvailable = int.Parse(dictionary["available_ads"].ToString());
            // First throws unless Game.Instance.AllItems contains an item with Id 99.
            var watchAdItem = g.AllItems.First(i => i.Id == 99);
            watchAdItem.Available = adsAvailable;
            // Owned is the inverse of having ads left. For example, 2 ads available gives Owned 0,
            // and 0 available gives Owned 1.
            watchAdItem.Owned = watchAdItem.Available > 0 ? 0 : 1;

            //parse items
            var inventory = dictionary["inventory"] as IDictionary;
            // Each inventory entry either updates a known item in AllItems or, when it has type
            // "3", becomes a new shop item. Entries matching neither are ignored.
            foreach(var k in inventory.Keys)
            {
                var item = inventory[k] as IDictionary;
                var itemId = int.Parse(item["itemid"].ToString());
                var compatItem = g.AllItems.FirstOrDefault(i => i.Id == itemId);

                //Yuu Compatible
                if(compatItem != null)
                {
                    //Parse data
                    compatItem.Name = item["name"].ToString();
                    compatItem.Text = item["desc"].ToString();
                    // Prefixing "0" lets an empty string parse as 0 and leaves numbers intact:
                    // "15" becomes "015", which is 15. A value such as "-5" becomes "0-5" and
                    // makes int.Parse throw.
                    compatItem.Costs = int.Parse("0" + item["price"].ToString());
                    compatItem.Available = int.Parse("0" + item["available"].ToString());
                    compatItem.Owned = int.Parse("0" + item["amount"].ToString());

                    // For characters, a non-empty "followed" value marks the character as
                    // followed. The promo link and Twitter handle are set only when an "extra"
                    // dictionary is present.
                    if(compatItem is YuuCharacter)
                    {
                        ((YuuCharacter)compatItem).IsFollowed = !string.IsNullOrEmpty(item["followed"].ToString());

                        var extra = item["extra"] as IDictionary;
                        if(extra != null)
                        {
                            ((YuuCharacter)compatItem).PromoLink = extra["promo_link"].ToString();
                            ((YuuCharacter)compatItem).TwitterHandle = extra["twitter_name"].ToString();
                        }
                    }
                } //Not compatible
                else if(item["type"].ToString() == "3")
                {
                    // The title image is chosen from Game's shop sprites by item id; an id outside
                    // the listed ones gets no image.
                    var shopItem = new YuuItem {
                                             Id = itemId,
                                             Name = item["name"].ToString(),
                                             Text = item["desc"].ToString(),
                                             Costs = int.Parse("0" + item["price"].ToString()),
                                             Available = int.Parse("0" + item["available"].ToString()),
                                             Owned = int.Parse("0" + item["amount"].ToString()),
                                             TitleImage = itemId == 20 ? g.ShopConnect
                                                                                      : itemId == 21 ? g.ShopFollowRunners
                                                                                      : itemId == 22 ? g.ShopFollowBibi
                                                                                      : itemId == 23 ? g.ShopFollowIblali
                                                                                      : itemId == 24 ? g.ShopFollowTC
                                                                                      : itemId == 25 ? g.ShopFollowChris
                                                                                      : itemId == 26 ? g.ShopFollowRewi
                                                                                      : itemId == 27 ? g.ShopFollowOz
                                                                                      : itemId == 29 ? g.ShopWatchAd
                                                                                      : null
                                         };

                    // Each such entry is appended to Game.Instance.ShopItems.
                    g.ShopItems.Add(shopItem);
                }
            }

            //handle achievements
            var achievements = dictionary["achievements"] as IEnumerable<object>;
            // Progress is copied only for achievements whose id matches a local one. Condition
            // types that AsGameEvent cannot map are skipped.
            foreach(IDictionary achievement in achievements)
            {
                var gameAch = g.Achievements.FirstOrDefault(ach => ach.Id == int.Parse(achievement["id"].ToString()));

                if(gameAch != null)
                {
                    var conditions = achievement["conditions"] as IEnumerable<object>;
                    foreach(IDictionary condition in conditions)
                    {
                        var gEvt = condition["type"].ToString().AsGameEvent();
                        if(gEvt.HasValue)
                        {
                            // First throws when the local achievement has no condition of a mapped
                            // type.
                            var gameAchCondition = gameAch.Conditions.First(cond => cond.Type == gEvt.Value);
                            gameAchCondition.Current = double.Parse(condition["progress"].ToString());
                        }
                    }
                }
            }

            //update yuu achievements
            g.Achievements.ForEach(ach => {
                                       // Unlock state is recomputed for every local achievement,
                                       // not just the ones in the response. An achievement with no
                                       // conditions counts as unlocked, because All is true on an
                                       // empty sequence.
                                       ach.IsUnlocked = ach.Conditions.All(cond => cond.Current >= cond.Required);
                                   });

            //parse infobox
            if(dictionary.Contains("infobox"))
            {
                // The info box is optional; when present, its id, Android URI and image URI are
                // handed to Game.Instance.QueueNewAppInfo.
                var infobox = dictionary["infobox"] as IDictionary;
                var url = infobox["android_uri"].ToString();
                Game.Instance.QueueNewAppInfo(int.Parse(infobox["id"].ToString()), url, infobox["image_uri"].ToString());
            }
        }

        /// <summary>
        /// Without stored values, the user gets Id -1, Twitter id -1, empty strings, character 1
        /// and room 4.
        /// </summary>
        public void Load() {
            Id = long.Parse(PlayerPrefs.GetString("UserId", "-1"));
            HashToken = PlayerPrefs.GetString("UserHash", string.Empty);
            TwitterId = long.Parse(PlayerPrefs.GetString("UserTwitterId", "-1"));
            DisplayName = PlayerPrefs.GetString("UserDisplayName", string.Empty);
            // The balance starts at 0 here; ParseFromDictionary sets it from "credits".
            Yuuros = 0;
            SelectedCharacterId = PlayerPrefs.GetInt("UserSelectedCharacter", 1);
            SelectedRoomId = PlayerPrefs.GetInt("UserSelectedRoom", 4);
        }

        public void Save() {
            PlayerPrefs.SetString("UserId", Id.ToString());
            PlayerPrefs.SetString("UserHash", HashToken);
            PlayerPrefs.SetString("UserTwitterId", TwitterId.ToString());
            PlayerPrefs.SetString("UserDisplayName", DisplayName);
            PlayerPrefs.SetString("UserYuuros", Yuuros.ToString());
            PlayerPrefs.SetInt("UserSelectedCharacter", SelectedCharacterId);
            PlayerPrefs.SetInt("UserSelectedRoom", SelectedRoomId);

            // Writes all pending PlayerPrefs changes to disk at once.
            PlayerPrefs.Save();
        }

        public void Disconnect() {
            IsConnected = false;
            Id = -1;
            HashToken = string.Empty;
            TwitterId = -1;
            DisplayName = string.Empty;
            Yuuros = 0;
            SelectedCharacterId = 1;
            SelectedRoomId = 4;

            // Ownership is cleared on every item before the starting items are granted again;
            // reversing the order would clear those grants too.
            foreach(var i in Game.Instance.AllItems)
                i.Owned = 0;

            // Requires at least two characters and one room; the first two characters and the
            // first room stay owned after disconnecting.
            Game.Instance.Characters[0].Owned = 1;
            Game.Instance.Characters[1].Owned = 1;
            Game.Instance.Rooms[0].Owned = 1;

            Save();
        }
    }
}
