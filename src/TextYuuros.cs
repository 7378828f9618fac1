/*
 * Shows the user's Yuuro balance with thousands separators every frame, whether or not a game is
 * running.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextYuuros : MonoBehaviour
{
    private Text textComponent;

    void Start()
    {
        textComponent = GetComponent<Text>();
    }

    void Update()
    {
        textComponent.text = Game.Instance.User.Yuuros.ToString("#,0");
    }
}
