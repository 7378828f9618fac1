/*
 * Fires the DrawBanner trigger when an object named BaseCharacter enters; on disable it clears
 * that trigger, fires Reset and re-enables the box collider.
 */
using UnityEngine;

public class Gemann : MonoBehaviour {
    public Animator animator;
    void OnDisable()
    {
        animator.ResetTrigger("DrawBanner");
        animator.SetTrigger("Reset");
        GetComponent<BoxCollider2D>().enabled = true;
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name == "BaseCharacter")
        {
            animator.SetTrigger("DrawBanner"); 
        }
    }
}
