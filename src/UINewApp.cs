/*
 * Opens the app link held in AppUrl when its button is clicked; AppUrl is assigned from code at
 * runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINewApp : MonoBehaviour {
    public string AppUrl { get; set; }

    public Image AppImg;

    public void OpenApp()
    {
        Application.OpenURL(AppUrl);
    }
}
