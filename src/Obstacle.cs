/*
 * Replaces its child obstacle with a random prefab for the selected room each time it starts or is
 * enabled, in the editor as well as in play, and offsets it so the chosen edge sits on this
 * object's position.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Obstacle : MonoBehaviour
{
    public GameObject[] PossibleTeenageTypes;
    public GameObject[] PossibleBathTypes;
    public GameObject[] PossibleLivingTypes;
    
    public enum VerticalAnchor { Center, Top, Bottom }
    public enum HorizontalAnchor { Center, Left, Right }
    public VerticalAnchor Vertical;
    public HorizontalAnchor Horizontal;

    Game game;

    void Start()
    {
        // On first activation OnEnable runs before Start, so the obstacle spawned there is
        // replaced here by a fresh random pick.
        UpdateObstacleType();
    }

    void OnEnable()
    {
        UpdateObstacleType();
    }

    void UpdateObstacleType()
    {
        var oldObstacle = transform.FindChild("TheObstacle");
        if(oldObstacle != null)
        {
            // Renaming and hiding the old child first keeps FindChild from returning it, since
            // Destroy in play mode waits until the end of the frame; edit mode uses
            // DestroyImmediate.
            oldObstacle.name = "pending_destroy";
            oldObstacle.gameObject.SetActive(false);
            if (!Application.isPlaying)
            {
                DestroyImmediate(oldObstacle.gameObject);
            }
            else
            {
                Destroy(oldObstacle.gameObject);
            }
        }

        if(game == null)
        {
            game = FindObjectOfType<Game>();
        }

        int roomId = game != null && game.User != null ? game.User.SelectedRoomId : 5;

        // Any room id other than 4, 5 or 6 gives an empty list, and nothing is spawned.
        GameObject[] possible = roomId == 4 ? PossibleTeenageTypes : roomId == 5 ? PossibleBathTypes : roomId == 6 ? PossibleLivingTypes : new GameObject[0];

        if(possible.Length == 0) { return; }

        var spawnThis = possible[UnityEngine.Random.Range(0, possible.Length)];

        var obstacle = Instantiate(spawnThis);
        obstacle.name = "TheObstacle";
        obstacle.transform.parent = transform;
        obstacle.transform.position = transform.position;

        // Top and Bottom shift by half the collider height so that edge lands here: a 1-high
        // collider anchored Bottom moves up 0.5. Left and Right do the same with the width.
        switch(Vertical)
        {
            case VerticalAnchor.Bottom:
                obstacle.transform.position += new Vector3(0, obstacle.GetComponent<BoxCollider2D>().size.y / 2);
                break;
            case VerticalAnchor.Top:
                obstacle.transform.position -= new Vector3(0, obstacle.GetComponent<BoxCollider2D>().size.y / 2);
                break;
        }

        switch (Horizontal)
        {
            case HorizontalAnchor.Right:
                obstacle.transform.position -= new Vector3(obstacle.GetComponent<BoxCollider2D>().size.x / 2, 0);
                break;
            case HorizontalAnchor.Left:
                obstacle.transform.position += new Vector3(obstacle.GetComponent<BoxCollider2D>().size.x / 2, 0);
                break;
        }
    }
}
