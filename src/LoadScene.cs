/*
 * Loads MainScene in the background behind a progress bar and holds its activation for four
 * seconds before letting the scene switch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoadScene : MonoBehaviour
{
    public Transform progressBar;
    public Text LoadingText;
    public Text DetailText;

    bool canSwitch;

    AsyncOperation async;

    void Start()
    {
        LoadingText.text = "Lade...";

        StartCoroutine(StartAsyncLoading());
        // StartAsyncLoading runs to its first yield inside StartCoroutine, so async is set before
        // WaitForAnimation reads it.
        StartCoroutine(WaitForAnimation());
    }

    IEnumerator StartAsyncLoading()
    {
        LoadingText.text = "Lade Spiel...";
        
        async = Application.LoadLevelAsync("MainScene");
        async.priority = 0;
        async.allowSceneActivation = false;
        yield return async;
    }

    IEnumerator WaitForAnimation()
    {
        yield return new WaitForSeconds(4);
        async.allowSceneActivation = true;
    }


    void Update()
    {
        if (async != null)
        {
            // While activation is held, Unity stops progress at 0.9, so the bar fills to 90% until
            // the switch.
            progressBar.localScale = new Vector3(async.progress, 1);
        }
    }
}
