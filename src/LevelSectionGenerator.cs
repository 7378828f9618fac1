/*
 * Builds a level section of Length tiles as children: a background, ceiling and floor per tile, an
 * Anchor at the far end and an end trigger that spawns the next section. A Backgrounds child marks
 * a section as built, and each enable switches the backgrounds to the user's selected room.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelSectionGenerator : MonoBehaviour
{
    public int Length;

    Game game;

    void Start()
    {
	    Game game = FindObjectOfType<Game>();
        // Returning when Backgrounds already exists keeps a built section from being generated
        // again each time Start runs, in the editor or at play.
        if (transform.FindChild("Backgrounds")) { return; }
        
        GameObject backgrounds = new GameObject("Backgrounds");
        GameObject floorsAndCeilings = new GameObject("FloorsAndCeilings");
        GameObject objects = new GameObject("Objects");
        GameObject trigger = new GameObject("Trigger");
        GameObject anchor = new GameObject("Anchor");

        backgrounds.transform.parent = transform;
        floorsAndCeilings.transform.parent = transform; 
        objects.transform.parent = transform;
        trigger.transform.parent = transform;
        anchor.transform.parent = transform;

        backgrounds.transform.position = transform.position;
        floorsAndCeilings.transform.position = transform.position;
        objects.transform.position = transform.position;
        trigger.transform.position = transform.position;
        // Tiles are 2.56 units wide, so Anchor sits one section length ahead; Length 4 puts it
        // 10.24 to the right.
        anchor.transform.position = transform.position + new Vector3(2.56f * Length, 0, 0);
		
		
        for (int i = 0; i < Length; i++)
        {
            GameObject background = new GameObject("BG_" + i, typeof(SpriteRenderer));
            background.transform.parent = backgrounds.transform;
            background.transform.position = backgrounds.transform.position + new Vector3(2.56f * i, 0, 2);

            background.GetComponent<SpriteRenderer>().sprite = game.TeenageBackground;

            GameObject ceiling = new GameObject("Ceiling_" + i, typeof(SpriteRenderer), typeof(BoxCollider2D));
            ceiling.transform.parent = floorsAndCeilings.transform;
            ceiling.transform.position = floorsAndCeilings.transform.position + new Vector3(2.56f * i, 3.6f, 0);

            ceiling.GetComponent<SpriteRenderer>().sprite = game.Ceiling;
            // Ceilings sit at y 3.6 with a 0.28-high collider shifted down 0.14, covering 3.32 to
            // 3.6; floors mirror this from -3.6 to -3.32.
            ceiling.GetComponent<BoxCollider2D>().offset = new Vector2(0, -0.14f);
            ceiling.GetComponent<BoxCollider2D>().size = new Vector2(2.56f, 0.28f);
			
            GameObject floor = new GameObject("Floor_" + i, typeof(SpriteRenderer), typeof(BoxCollider2D));
            floor.transform.parent = floorsAndCeilings.transform;
            floor.transform.position = floorsAndCeilings.transform.position + new Vector3(2.56f * i, -3.6f, 0);

            floor.GetComponent<SpriteRenderer>().sprite = game.Floor;
            floor.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.14f);
            floor.GetComponent<BoxCollider2D>().size = new Vector2(2.56f, 0.28f);
        }       

        GameObject endTrigger = new GameObject("Trigger_Next", typeof(BoxCollider2D), typeof(LevelSectionEndTrigger));

        endTrigger.transform.parent = trigger.transform;
        // Half a tile short of the anchor, which is half a tile past the last tile's position: for
        // Length 4 the last tile is at 7.68 and the trigger at 8.96.
        endTrigger.transform.position = trigger.transform.position + new Vector3(2.56f * Length, 0, 0) - new Vector3(1.28f, 0, 0);
        // Its 7.2 height spans y -3.6 to 3.6, the floor-to-ceiling range.
        endTrigger.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 7.2f);

        endTrigger.GetComponent<BoxCollider2D>().isTrigger = true;

        // Replaces the placeholder teenage sprite with the one for the selected room.
        UpdateBackgrounds();
    }

    void OnEnable()
    {
        if (game == null)
        {
            game = FindObjectOfType<Game>();
        }

        if (transform.FindChild("Backgrounds") == null) { return; }
        UpdateBackgrounds();
    }

    void UpdateBackgrounds()
    {
        Transform backgrounds = transform.FindChild("Backgrounds");
        // Falls back to room 5 without a game or user; rooms 4, 5 and 6 map to their backgrounds,
        // and any other id leaves the sprites empty.
        int roomId = game != null && game.User != null ? game.User.SelectedRoomId : 5;

        Sprite roomSprite = roomId == 4 ? game.TeenageBackground : roomId == 5 ? game.BathBackground : roomId == 6 ? game.LivingBackground : null;

        foreach (Transform trans in backgrounds)
        {
            trans.GetComponent<SpriteRenderer>().sprite = roomSprite;
        }
    }
}
