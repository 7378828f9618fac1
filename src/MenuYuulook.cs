/*
 * Drives a menu that flips between characters and rooms by swipe or buttons, shows the current
 * entry and whether it is unlocked, and either selects it or asks the server to unlock it.
 * CurrentCharacterIndex and CurrentRoomIndex are positions in game.Characters and game.Rooms, and
 * every change redraws through UpdateLook. Unlock and follow requests share ItemUnlocked as their
 * success callback, which marks the item owned or followed and redraws.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using Assets.Scripts.Client;
using System.Collections.Generic;
using Assets.Scripts.Client.Network;
using UnityEngine.UI;

public class MenuYuulook : MonoBehaviour
{
    public GameObject CharacterPanel;
    public Image CharacterPicture;
    public Text CharacterSpeech;
    public GameObject CharacterFollow;
    public GameObject CharacterPromo;

    public GameObject RoomPanel;
    public Image RoomPicture;

    public Text SelectText1;
    public Text SelectText2;
    public GameObject UnlockedSelect;
    public GameObject LockedSelect;
    public Text LockedCostsText;

    public Sprite IsFollowing;
    public Sprite IsNotFollowing;

    /// <summary>
    /// Starts as Character, the first enum value.
    /// </summary>
    Look currentLook;

    public int CurrentCharacterIndex { get; set; }
    public int CurrentRoomIndex { get; set; }

    Vector3 touchStart;
    Game game;

    void Awake()
    {
        game = FindObjectOfType<Game>();
    }

    void OnEnable()
    {
        UpdateLook();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            touchStart = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            // A press and release more than 100 pixels apart counts as a swipe; the distance
            // counts both axes, so a long vertical drag also flips, by its x direction. Ending
            // left of the start goes to the next entry, otherwise to the previous one.
            if ((Input.mousePosition - touchStart).magnitude > 100)
            {
                game.AudioSwipe.Play();
                if (touchStart.x > Input.mousePosition.x)
                {
                    NextLook();
                }
                else
                {
                    PreviousLook();
                }
            }
        }
    }

    /// <summary>
    /// 0 selects Character and 1 Room, following the Look enum order.
    /// </summary>
    public void ChangeLook(int look)
    {
        currentLook = (Look)look;

        UpdateLook();
    }

    public void UpdateLook()
    {
        // Stays false for any Look value outside the two cases, which shows the locked controls.
        bool isUnlocked = false;

        switch (currentLook)
        {
            case Look.Character:
                CharacterPicture.sprite = game.Characters[CurrentCharacterIndex].TitleImage;
                SelectText1.text = game.Characters[CurrentCharacterIndex].Name;
                SelectText2.text = game.Characters[CurrentCharacterIndex].Name;
                CharacterSpeech.text = game.Characters[CurrentCharacterIndex].Text;
                LockedCostsText.text = game.Characters[CurrentCharacterIndex].Costs.ToString();
                isUnlocked = game.Characters[CurrentCharacterIndex].IsUnlocked;
                // The follow button appears only for characters with Id above 2, and the promo
                // button only when PromoLink is not empty.
                CharacterFollow.SetActive(game.Characters[CurrentCharacterIndex].Id > 2);
                CharacterFollow.GetComponent<Image>().sprite = game.Characters[CurrentCharacterIndex].IsFollowed ? IsFollowing : IsNotFollowing;
                CharacterPromo.SetActive(!string.IsNullOrEmpty(game.Characters[CurrentCharacterIndex].PromoLink));
                break;
            case Look.Room:
                RoomPicture.sprite = game.Rooms[CurrentRoomIndex].TitleImage;
                SelectText1.text = game.Rooms[CurrentRoomIndex].Name;
                SelectText2.text = game.Rooms[CurrentRoomIndex].Name;
                LockedCostsText.text = game.Rooms[CurrentRoomIndex].Costs.ToString();
                isUnlocked = game.Rooms[CurrentRoomIndex].IsUnlocked;
                break;
        }

        // Exactly one of the locked and unlocked controls is shown, and only the panel for the
        // current look.
        LockedSelect.SetActive(!isUnlocked);
        UnlockedSelect.SetActive(isUnlocked);
        CharacterPanel.SetActive(currentLook == Look.Character);
        RoomPanel.SetActive(currentLook == Look.Room);
    }

    public void PreviousLook()
    {
        switch (currentLook)
        {
            case Look.Character:
                // Adding Count before the modulo keeps the index from going negative: index 0 of 5
                // becomes 4. The list must not be empty, since modulo by zero throws.
                CurrentCharacterIndex = (CurrentCharacterIndex - 1 + game.Characters.Count) % game.Characters.Count;
                break;
            case Look.Room:
                CurrentRoomIndex = (CurrentRoomIndex - 1 + game.Rooms.Count) % game.Rooms.Count;
                break;
        }

        UpdateLook();
    }

    public void NextLook()
    {
        switch (currentLook)
        {
            case Look.Character:
                // Wraps past the end: index 4 of 5 becomes 0.
                CurrentCharacterIndex = (CurrentCharacterIndex + 1) % game.Characters.Count;
                break;
            case Look.Room:
                CurrentRoomIndex = (CurrentRoomIndex + 1) % game.Rooms.Count;
                break;
        }

        UpdateLook();
    }

    public void SelectLook()
    {
        // Any look other than Character is treated as a room here.
        bool isUnlocked = currentLook == Look.Character ? game.Characters[CurrentCharacterIndex].IsUnlocked : game.Rooms[CurrentRoomIndex].IsUnlocked;
        if (isUnlocked)
        {
            if (currentLook == Look.Character)
            {
                game.User.SelectedCharacterId = game.Characters[CurrentCharacterIndex].Id;
            }
            else
            {
                game.User.SelectedRoomId = game.Rooms[CurrentRoomIndex].Id;
            }

            game.User.Save();
        }
        else
        {
            int costs = currentLook == Look.Character ? game.Characters[CurrentCharacterIndex].Costs : game.Rooms[CurrentRoomIndex].Costs;
            // With fewer Yuuros than the cost nothing happens, and the request passes no error
            // callback.
            if (game.User.Yuuros >= costs)
            {
                int itemId = currentLook == Look.Character ? game.Characters[CurrentCharacterIndex].Id : game.Rooms[CurrentRoomIndex].Id;

                new ServerRequest(RequestType.UnlockItem, new Dictionary<string, object>()
                {
                    {"itemId", itemId.ToString()}
                }, ItemUnlocked, null);
            }
        }
    }

    public void FollowCharacter()
    {
        // Once followed, the button opens the character's Twitter profile; before that it requests
        // the follow item through the unlock call, and ItemUnlocked then sets IsFollowed.
        if (game.Characters[CurrentCharacterIndex].IsFollowed)
        {
            Application.OpenURL("https://twitter.com/" + game.Characters[CurrentCharacterIndex].TwitterHandle);
        }
        else
        {
            new ServerRequest(RequestType.UnlockItem, new Dictionary<string, object>()
                {
                    {"itemId", game.Characters[CurrentCharacterIndex].FollowItemId.ToString()}
                }, ItemUnlocked, null);
        }
    }

    void ItemUnlocked(System.Collections.IDictionary response)
    {
        // The unlocked id comes back under item_id.
        int itemId = int.Parse(response["item_id"].ToString());

        var item = Game.Instance.AllItems.FirstOrDefault(i => i.Id == itemId);

        // Characters and rooms play the same cheer; any other item, including follow items and ids
        // not found, plays the collect sound.
        if (item is YuuCharacter)
        {
            Game.Instance.AudioMaleYeah.Play();
        }
        else if (item is YuuRoom)
        {
            Game.Instance.AudioMaleYeah.Play();
        }
        else
        {
            Game.Instance.AudioCollectYuuro.Play();
        }

        if (item != null) { item.Owned = 1; }

        // Follow items are matched by FollowItemId, separate from the character's own Id.
        var character = Game.Instance.Characters.Find(c => c.FollowItemId == itemId);
        if (character != null)
        {
            character.IsFollowed = true;
        }

        UpdateLook();
    }

    public void PromoCharacter()
    {
        Application.OpenURL(game.Characters[CurrentCharacterIndex].PromoLink);
    }

    public enum Look
    {
        Character,
        Room
    }
}
