/*
 * Shows one highscore entry from its properties every frame; rows with an empty name appear as
 * placeholders.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIHighscoreRow : MonoBehaviour
{
    public Sprite Icon { get; set; }
    public int Place { get; set; }
    public string Name { get; set; }
    public int Views { get; set; }

    public Image IconImage;
    public Text PlaceText;
    public Text NameText;
    public Text ViewsText;

    private void Start()
    {

    }

    private void Update()
    {
        IconImage.sprite = Icon;
        // The icon image is hidden when no sprite is set.
        IconImage.gameObject.SetActive(Icon != null);
        PlaceText.text = "#" + Place;
        // NameText is optional, so rows without a name label still work.
        if (NameText != null)
        {
            // An empty or null name shows "--" in the name and leaves the views text blank.
            NameText.text = String.IsNullOrEmpty(Name) ? "    --" : Name;
        }
        ViewsText.text = String.IsNullOrEmpty(Name) ? String.Empty : Views.ToString("#,0");
    }
}
