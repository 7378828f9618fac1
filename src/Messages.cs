using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Zeigt dem Spieler eine Meldung für ein paar Sekunden
/// </summary>
public class Messages : MonoBehaviour
{
    public Text MessageText;

    Coroutine hide;

    public void ShowMessage(string message)
    {
        MessageText.text = message;

        if (hide != null)
            StopCoroutine(hide);

        hide = StartCoroutine(Co_Hide());
    }

    IEnumerator Co_Hide()
    {
        yield return new WaitForSeconds(3);
        MessageText.text = string.Empty;
    }
}
