/*
 * Shows an ad's question, tweet text and free-character count, then sends that text with the ad id
 * in a TweetThis request; success plays a sound and hides the panel, and failure shows the error
 * message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Client.Network;

/// <summary>
/// Zeigt die Werbung, die getweetet werden kann, und tweetet sie
/// </summary>
public class UITweet : MonoBehaviour
{
    public Text QuestionText;
    public Text TweetText;
    public Text FreeCharsText;

    /// <summary>
    /// Kept from SetInfo so SendTweet can name the ad; it stays 0 if SetInfo was never called.
    /// </summary>
    private int adId;

    public void SetInfo(int adId, string question, string text, int freeChars)
    {
        this.adId = adId;
        QuestionText.text = question;
        TweetText.text = text;
        FreeCharsText.text = freeChars + " Zeichen frei";
    }

    public void SendTweet()
    {
        new ServerRequest(RequestType.TweetThis, new Dictionary<string, object>()
        {
            {"ad_id", adId.ToString()},
            {"text", TweetText.text}
        }, response =>
        {
            Game.Instance.AudioCollectYuuro.Play();
            gameObject.SetActive(false);
        }, (errorCode, errorMsg) => FindObjectOfType<Messages>().ShowMessage("Der Tweet konnte nicht gesendet werden! " + errorMsg));
    }
}
