/*
 * Runs the free-items shop. It lists purchasable YuuItems as UIFreeStuffItem rows and opens a
 * confirm dialog when a row is clicked. On confirmation, the chosen item's Id selects how it is
 * obtained: tweet panel, offerwall, rewarded video, login, or a plain server unlock request.
 * WantToUnlock stores the chosen item in current, and UnlockItem and the ad and server callbacks
 * later read it, so a confirmation must follow a selection. A successful unlock updates the shared
 * Game data and the matching row in place.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Client.Network;
using Assets.Scripts.Client;
using UnityEngine.UI;

public class UIFreeStuff : MonoBehaviour
{
    public GameObject FreestuffPrefab;
    public GameObject Stuffgrid;
    public GameObject UnlockQuestion;
    public Text UnlockDesc;
    public Text UnlockMoney;
    public UITweet Tweeting;

    /// <summary>
    /// This is the item picked by the last buyable WantToUnlock call, and the confirm button and
    /// all callbacks act on it.
    /// </summary>
    private YuuItem current;

    void OnEnable()
    {
        // The dialog is hidden on every enable, so a question left open from an earlier visit does
        // not reappear.
        UnlockQuestion.SetActive(false);
        UpdateShoplist();
    }

    #region ShopList

    public void UpdateShoplist()
    {
        if (Game.Instance == null || Game.Instance.ShopItems == null)
        {
            return;
        }

        foreach (Transform child in Stuffgrid.transform)
        {
            Destroy(child.gameObject);
        }

        // Item 20 is always listed, and every other item only when the user is connected.
        // OrderByDescending on the bool puts buyable items first.
        var items = Game.Instance.ShopItems.Where(si => (si.Id == 20 || Game.Instance.User.IsConnected))
                                            .OrderByDescending(i => i.IsBuyable);

        foreach (var i in items)
        {
            var b = Instantiate(FreestuffPrefab);
            var c = b.GetComponent<UIFreeStuffItem>();
            c.Freestuff = this;
            c.Associated = i;

            b.transform.SetParent(Stuffgrid.transform);
            b.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    #endregion

    #region UnlocKItems

    public void WantToUnlock(YuuItem item)
    {
        // Clicks on items that are not buyable are ignored and leave current unchanged.
        if (item.IsBuyable)
        {
            current = item;
            Game.Instance.AudioClick.Play();
            UnlockQuestion.SetActive(true);
            UnlockDesc.text = current.Text;
            // A cost of -1 marks a price without a fixed amount and shows the placeholder text
            // instead.
            UnlockMoney.text = current.Costs != -1 ? current.Costs.ToString() : "Variiert";

            // For item 99, the price and tweet settings come from an availability request. When
            // the response arrives, it fills the UITweet panel and replaces the price text.
            if (current.Id == 99)
            {
                new ServerRequest(RequestType.Availability, null, repsonse =>
                {
                    Tweeting.SetInfo(int.Parse(repsonse["ad_id"].ToString()), repsonse["ad_question"].ToString(), repsonse["ad_text"].ToString(), int.Parse(repsonse["ad_free_chars"].ToString()));
                    UnlockMoney.text = repsonse["price"].ToString();
                });
            }
        }
    }

    public void CloseUnlockQuestion()
    {
        UnlockQuestion.SetActive(false);
    }

    public void UnlockItem()
    {
        // Each special Id selects a different way to obtain the item; any other Id goes straight
        // to a server unlock.
        if (current.Id == 99)
        {
            Tweeting.gameObject.SetActive(true);
        }
        else if (current.Id == 98)
        {
            Supersonic.Agent.showOfferwall();
            // The offerwall does no unlock here, and the dialog is simply closed.
            UnlockQuestion.SetActive(false);
        }
        else if (current.Id == 29)// get free videos
        {
            // If no rewarded video is ready, nothing happens and the dialog stays open.
            if (Supersonic.Agent.isRewardedVideoAvailable())
            {
                // The handler is subscribed before the video is shown so that the finish event
                // reaches it; RewardAdWatch removes it again.
                Game.Instance.AdvertisingFinished += RewardAdWatch;
                Supersonic.Agent.showRewardedVideo();
            }
        }
        else if(current.Id == 20)//unlock fb
        {
            // For item 20, the auth panel opens, and no unlock request is sent from here.
            Game.Instance.OpenAuthPanel();
        }
        else
        {
            if(current.Id == 36)
            {
                // Item 36 opens the external page and still sends the normal unlock request below.
                Application.OpenURL("https://social.example/exampleapps/");
            }

            new ServerRequest(RequestType.ItemUnlock, new Dictionary<string, object>()
            {
                {"itemId", current.Id.ToString()}
            }, ItemUnlocked, UnlockFailed);
            // The dialog closes as soon as the request is sent, and the outcome arrives later
            // through ItemUnlocked or UnlockFailed.
            UnlockQuestion.SetActive(false);
        }
    }

    private void RewardAdWatch(object sender, AdvertisingFinishedEventArgs args)
    {
        // Unsubscribing first makes the handler run once per shown video, even if the event is
        // raised again later.
        Game.Instance.AdvertisingFinished -= RewardAdWatch;
        UnlockQuestion.SetActive(false);

        // An unlock is requested only when the video was both shown and watched to the end; the
        // other two cases each show their own message.
        if (args.DidShow)
        {
            if (args.DidWatch)
            {
                new ServerRequest(RequestType.ItemUnlock, new Dictionary<string, object>()
                {
                    {"itemId", current.Id.ToString()}
                }, ItemUnlocked, UnlockFailed);
            }
            else
            {
                FindObjectOfType<Messages>().ShowMessage("Du hast die Werbung nicht vollständig gesehen!");
            }
        }
        else
        {
            FindObjectOfType<Messages>().ShowMessage("Dir konnte keine Werbung angezeigt werden!");
        }
    }

    private void ItemUnlocked(System.Collections.IDictionary response)
    {
        // The unlocked id is read from the server response and not from current, and a non-numeric
        // value makes int.Parse throw.
        int itemId = int.Parse(response["item_id"].ToString());

        var unlocked = Game.Instance.AllItems.FirstOrDefault(i => i.Id == itemId);
        // Characters and rooms play a different sound from all other items.
        if (unlocked is YuuCharacter)
        {
            Game.Instance.AudioMaleYeah.Play();
        }
        else if (unlocked is YuuRoom)
        {
            Game.Instance.AudioMaleYeah.Play();
        }
        else
        {
            Game.Instance.AudioCollectYuuro.Play();
        }

        if(unlocked != null)
        {
            // Setting Owned to 1 marks the item as owned in the shared item list.
            unlocked.Owned = 1;
        }

        // The character that has this item as its FollowItemId, if any, is marked as followed.
        var chara = Game.Instance.Characters.Find(c => c.FollowItemId == itemId);
        if (chara != null)
        {
            chara.IsFollowed = true;
        }

        foreach (Transform child in Stuffgrid.transform)
        {
            // Only the first row showing this item is updated, and its Available is set to 0.
            if (child.GetComponent<UIFreeStuffItem>().Associated.Id == itemId)
            {
                child.GetComponent<UIFreeStuffItem>().Associated.Available = 0;

                //Force an UIUpdate of the parent container
                child.parent = null;
                child.parent = Stuffgrid.transform;
                break;
            }
        }
    }

    private void UnlockFailed(int errorCode, string errorMsg)
    {
        // The server's error text is appended to the fixed message; the error code is not used.
        FindObjectOfType<Messages>().ShowMessage("Du kannst diesen Gegenstand nicht freischalten! " + errorMsg);
    }

    #endregion
}
