/*
 * Shows one power-up in the selection screen and lets the player toggle its IsActive flag, with a
 * mark that follows the flag every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client;

public class UIPowerUpsItemActivate : MonoBehaviour
{
    public YuuPowerup Associated { get; set; }

    public Text Title;
    public Text Owned;
    public GameObject IsActiveSign;
    public Image Image;

    void Start()
    {
        Title.text = Associated.Name;
        // The owned count is written only once, in Start, so changes made later are not shown
        // here.
        Owned.text = Associated.Owned.ToString("#,0") + "x";
        Image.sprite = Associated.TitleImage;
    }

    void Update()
    {
        IsActiveSign.SetActive(Associated.IsActive);
    }

    public void ToggleActive()
    {
        Game.Instance.AudioClick.Play();
        // Only the flag on the shared power-up object is flipped here; nothing else is sent or
        // saved.
        Associated.IsActive = !Associated.IsActive;
    }
}
