/*
 * Shrinks a progress bar from full width to zero over Game.PauseDelay seconds after StartCountdown
 * is called.
 */
using System;
using UnityEngine;

public class UIPause : MonoBehaviour
{
    public GameObject Progress;

    private float time;

    void Update()
    {
        // Real time since startup ignores Time.timeScale, so the bar keeps moving while the game
        // is paused. Lerp clamps, so the bar stays at 0 once the delay has passed.
        Progress.transform.localScale = new Vector3(Mathf.Lerp(1, 0, (Time.realtimeSinceStartup - time) / Game.PauseDelay), 1, 1);
    }
	
	public void StartCountdown()
	{
        // The start time is recorded and the bar is reset to full width for a new countdown.
        time = Time.realtimeSinceStartup;
        Progress.transform.localScale = Vector3.one;
	}
}
