/*
 * Runs the power-up shop. It lists every power-up as a UIPowerUpsItem row and opens a confirm
 * dialog for the one that was clicked. On confirmation, it sends an unlock request to the server.
 * WantToUnlock stores the power-up in current, so UnlockItem must follow a selection. A successful
 * purchase adds one to the owned count in the shared power-up list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Client.Network;
using Assets.Scripts.Client;
using UnityEngine.UI;

public class UIPowerUps : MonoBehaviour
{
    public GameObject PowerupPrefab;
    public GameObject Stuffgrid;
    public GameObject UnlockQuestion;
    public Text UnlockDesc;
    public Text UnlockMoney;

    /// <summary>
    /// This is the power-up selected by the last WantToUnlock call, and UnlockItem buys it.
    /// </summary>
    private YuuPowerup current;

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
        if (Game.Instance == null || Game.Instance.PowerUps == null)
        {
            return;
        }

        // Existing rows are removed before rebuilding, so repeated enables do not stack
        // duplicates.
        foreach (Transform child in Stuffgrid.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var pu in Game.Instance.PowerUps)
        {
            var b = Instantiate(PowerupPrefab);
            var c = b.GetComponent<UIPowerUpsItem>();
            c.Powerups = this;
            c.Associated = pu;

            b.transform.SetParent(Stuffgrid.transform);
            b.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    #endregion

    #region UnlocKItems

    /// <summary>
    /// Unlike the free shop, every power-up can be selected, and there are no special Ids.
    /// </summary>
    public void WantToUnlock(YuuPowerup item)
    {
        current = item;
        Game.Instance.AudioClick.Play();
        UnlockQuestion.SetActive(true);
        UnlockDesc.text = current.Text;
        // A cost of -1 shows the placeholder text instead of a price.
        UnlockMoney.text = current.Costs != -1 ? current.Costs.ToString() : "Variiert";
    }

    public void CloseUnlockQuestion()
    {
        UnlockQuestion.SetActive(false);
    }

    public void UnlockItem()
    {
        new ServerRequest(RequestType.ItemUnlock, new Dictionary<string, object>()
        {
            {"itemId", current.Id.ToString()}
        }, ItemUnlocked, UnlockFailed);
        // The dialog closes right away, and the result arrives later through ItemUnlocked or
        // UnlockFailed.
        UnlockQuestion.SetActive(false);
        // The purchase is logged with a new random transaction id when the request is sent, before
        // the server has answered.
        Game.Instance.Analytics.LogItem(Guid.NewGuid().ToString(), current.Name, "PowerUp_" + current.Id, "PowerUps", current.Costs, 1);
    }

    private void ItemUnlocked(System.Collections.IDictionary response)
    {
        // The id comes from the server response, and a non-numeric value makes int.Parse throw.
        int itemId = int.Parse(response["item_id"].ToString());

        var unlocked = Game.Instance.PowerUps.FirstOrDefault(i => i.Id == itemId);
        Game.Instance.AudioCollectYuuro.Play();

        if (unlocked != null)
        {
            // Power-ups stack, so each purchase adds one to Owned instead of setting it.
            unlocked.Owned++;
        }
    }

    private void UnlockFailed(int errorCode, string errorMsg)
    {
        // The server's error code and message are not shown to the user.
        FindObjectOfType<Messages>().ShowMessage("Du kannst dieses Powerup nicht freischalten!");
    }

    #endregion
}
