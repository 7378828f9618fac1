/*
 * When the player's character touches it, this pickup removes itself, plays the shared Yuuro sound
 * and credits a Yuuro to the Character.
 */
using UnityEngine;

public class CollectibleYuuro: MonoBehaviour {
	private bool WasTriggered = false;

	private AudioSource audioSrc;
	void Start()
	{
		// The sound belongs to the Game object, so it can still play after this pickup is
		// destroyed.
		this.audioSrc = FindObjectOfType<Game>().AudioCollectYuuro;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
	    // The flag stops a second overlap in the same frame from counting twice, because Destroy
	    // only takes effect at the end of the frame.
	    if(other.name == "BaseCharacter" && !this.WasTriggered)
	    {
			this.WasTriggered = true;
			
			Destroy(this.gameObject);
			this.audioSrc.Play();
			
			FindObjectOfType<Character>().CollectYuuro();
	    }
	}
}
