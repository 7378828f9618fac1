/*
 * Each frame shows tutorial buttons once tutorials are done, and Twitter buttons only while
 * User.Id is not -1.
 */
using UnityEngine;

public class HideResetButtons : MonoBehaviour 
{
    public GameObject TutorialButtons;
    public GameObject TwitterButtons;

	// Update is called once per frame
	void Update ()
	{
		TutorialButtons.SetActive(Game.Instance.HasDoneTutorials);
        TwitterButtons.SetActive(Game.Instance.User.Id != -1);
    }
}
