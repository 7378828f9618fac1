/*
 * Asks Game to spawn the next section when an object named BaseCharacter enters, ignoring further
 * entries for half a second until the coroutine clears WasTriggered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelSectionEndTrigger : MonoBehaviour
{
    public bool WasTriggered;

    Game game;
	
    void Start()
    {
        game = FindObjectOfType<Game>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name == "BaseCharacter" && !WasTriggered)
        {
            StartCoroutine(DelayTrigger());
            WasTriggered = true;

            game.SpawnNextSection();
        }
    }

    IEnumerator DelayTrigger()
    {
        yield return new WaitForSeconds(0.5f);
        WasTriggered = false;
    }

}
