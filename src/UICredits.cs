/*
 * Lets UI buttons open a link whose URL is passed as the event argument.
 */
using UnityEngine;

public class UICredits : MonoBehaviour
{
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
}
