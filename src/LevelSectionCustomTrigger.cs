/*
 * When an object named BaseCharacter enters, invokes Action and blocks repeats for half a second,
 * after which the coroutine clears WasTriggered.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class LevelSectionCustomTrigger : MonoBehaviour
{
    public bool WasTriggered;

    public UnityEvent Action;
	
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name == "BaseCharacter" && !WasTriggered)
        {
            StartCoroutine(DelayTrigger());
            WasTriggered = true;

            Action.Invoke();
        }
    }

    IEnumerator DelayTrigger()
    {
        yield return new WaitForSeconds(0.5f);
        WasTriggered = false;
    }

}
