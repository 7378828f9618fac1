/*
 * Game-over screen that counts the run's views and Yuuros up from zero each time it is enabled. It
 * offers the tweet button only to connected users with at least one view, and covers the Yuuros
 * with an overlay for users who are not connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameover : MonoBehaviour
{
    public GameObject TweetButton;
    public Text ViewsText;
    public Image SadImg;

    public GameObject YuurosLockedOverlay;
    public Text YuurosText;

    private float t = 0;

    void OnEnable()
    {
        // The timer is reset so the count-up restarts every time the screen appears.
        t = 0;
        TweetButton.SetActive(Game.Instance.GatheredViews > 0 &&
                                Game.Instance.User.IsConnected);

        YuurosLockedOverlay.SetActive(!Game.Instance.User.IsConnected);
    }

    void Update()
    {
        t += Time.deltaTime;
        // Mathf.Lerp clamps t to 0..1, so the numbers count up over one second and then hold. For
        // example, 500 views show 250 at t = 0.5.
        ViewsText.text = Mathf.Lerp(0, (int)Game.Instance.GatheredViews, t).ToString("#,0");
        YuurosText.text = Mathf.Lerp(0, (int)Game.Instance.CollectedYuuros, t).ToString("#,0");
    }
}
