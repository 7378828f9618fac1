/*
 * Shows one power-up in the shop: the name and icon are set once in Start, and the owned count is
 * refreshed every frame. Clicks are forwarded to the owning UIPowerUps, which sets both properties
 * when it creates the row.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client;

public class UIPowerUpsItem : MonoBehaviour
{
    public YuuPowerup Associated { get; set; }
    public UIPowerUps Powerups { get; set; }

    public Text Title;
    public Text Owned;
    public Image Icon;

    void Start()
    {
        Title.text = Associated.Name;
        Icon.sprite = Associated.TitleImage;
    }

    void Update()
    {
        // The count is refreshed every frame because a purchase changes Owned while the row is
        // visible.
        Owned.text = Associated.Owned.ToString("#,0") + "x";
    }

    public void Unlock()
    {
        Powerups.WantToUnlock(Associated);
    }
}
