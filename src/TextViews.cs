/*
 * Each frame, shows the views gathered in the running game with thousands separators, but only
 * while a current game exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextViews : MonoBehaviour
{
    private Text textComponent;

    void Start()
    {
        // The Text on the same GameObject is cached once and reused by every Update.
        textComponent = GetComponent<Text>();
    }

    void Update()
    {
        if (Game.Instance.CurrentGame != null)
        {
            textComponent.text = Game.Instance.GatheredViews.ToString("#,0");
        }
    }
}
