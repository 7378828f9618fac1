/*
 * Each frame, shows the cameras collected in the running game as "count / 20", but only while a
 * current game exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextCameras : MonoBehaviour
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
            textComponent.text = Game.Instance.CollectedCameras.ToString("#,0") + " / 20";
        }
    }
}
