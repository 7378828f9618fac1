/*
 * Draws one free-shop row from its Associated item every frame and passes clicks on to the owning
 * UIFreeStuff. Both properties are set by UIFreeStuff when the row is created.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client;

public class UIFreeStuffItem : MonoBehaviour
{
    public YuuItem Associated { get; set; }
    public UIFreeStuff Freestuff { get; set; }

    public Text Title;
    public Image Icon;
    public Image IsUnlockedImage;

    void Update()
    {
        Title.text = Associated.Name;
        Icon.sprite = Associated.TitleImage;
        // Buyable items show the money sign, and all others show the check sign, so the row
        // changes once an item is unlocked.
        IsUnlockedImage.sprite = Associated.IsBuyable ? Game.Instance.ItemMoneySign : Game.Instance.ItemCheckSign;
    }

    public void Unlock()
    {
        Freestuff.WantToUnlock(Associated);
    }
}
