/*
 * Each frame shows the deal panel only when at least one shop item is buyable and the user is
 * connected, then writes the deal count and a connected or not-connected sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client;
using System.Linq;

public class DealDisplay : MonoBehaviour
{
    public Text TextComponent;
    public Image ImageComponent;
    public GameObject DealPanel;

    public Sprite IsConnectedSprite;
    public Sprite IsNotConnectedSprite;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        int dealCount = Game.Instance.ShopItems.Count(i => i.IsBuyable);
        DealPanel.SetActive(dealCount > 0 && Game.Instance.User.IsConnected);
        // These checks test this component's own object, not DealPanel, so the text and image
        // still update while DealPanel is hidden.
        if (gameObject.activeInHierarchy)
        {
            TextComponent.text = dealCount.ToString();
        }

        if (gameObject.activeInHierarchy)
        {
            ImageComponent.sprite = Game.Instance.User.IsConnected ? IsConnectedSprite : IsNotConnectedSprite;
        }
    }
}
