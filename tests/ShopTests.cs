/*
 * Checks the look menu, the free-stuff shop, tweeting an ad and buying power-ups, each after a
 * fresh Play.Start and mostly after Play.Connect. Unlock switches to the shop, calls Unlock on the
 * row whose item has the given name, then clicks the panel's UnlockItem and waits 0.1 seconds; any
 * further commands run inside the same console capture, which it returns. Sign reads the sprite a
 * row shows for its unlocked state. Yuuro balances are checked after each step, starting from the
 * 500 a connected user holds.
 */
using System.Linq;
using Assets.Scripts.Client;
using UnityEngine;
using Xunit;

public class ShopTests
{
    static Game Game => Game.Instance;

    static string Unlock(string title, params string[] then)
    {
        Play.Do("click UI SwitchToPanel ShopPanel");
        // First throws if no shown row has that name, so the shop panel is switched to before the
        // search.
        Object.FindObjectsOfType<UIFreeStuffItem>().First(r => r.Associated.Name == title).Unlock();
        return Play.Printed(new[] { "click ShopPanel UnlockItem", "wait 0.1" }.Concat(then).ToArray());
    }

    static Sprite Sign(string title) => Object.FindObjectsOfType<UIFreeStuffItem>().First(r => r.Associated.Name == title).IsUnlockedImage.sprite;

    [Fact]
    public void TheLookMenuBrowsesUnlocksSelectsAndFollows()
    {
        Play.Start();
        Play.Connect();
        Assert.Contains("SelectText1: Junge", Play.Do("click UI SwitchToPanel LookPanel", "show"));
        // Look 1, then a left swipe, reaches Badezimmer at 300.
        var screen = Play.Do("click LookPanel ChangeLook 1", "swipe left", "show");
        Assert.Contains("SelectText1: Badezimmer", screen);
        Assert.Contains("Costs: 300", screen);
        // Two SelectLook clicks with a wait between: afterwards 300 Yuuros are spent, 500 to 200,
        // and room 5 is selected.
        Play.Do("click LookPanel SelectLook", "wait 0.1", "click LookPanel SelectLook");
        Assert.Equal(200, Game.User.Yuuros);
        Assert.Equal(5, Game.User.SelectedRoomId);
        Play.Run();
        Assert.Equal(5, Game.CurrentGame.RoomId);
        // The run uses room 5 and draws the bath background as its first background sprite.
        Assert.Equal(Game.BathBackground, Play.Find<SpriteRenderer>("BG_0").sprite);

        Play.Do("click Game BackToMenu", "click UI SwitchToPanel LookPanel", "click LookPanel ChangeLook 0", "swipe right");
        Assert.Contains("SelectText1: TC", Play.Do("show"));
        // The first follow marks TC followed and pays 50, 200 to 250; a second click opens TC's
        // Twitter address instead.
        Play.Do("click LookPanel FollowCharacter", "wait 0.1");
        Assert.True(Game.Characters.Single(c => c.Name == "TC").IsFollowed);
        Assert.Equal(250, Game.User.Yuuros);
        Assert.Contains("URL geöffnet: https://twitter.com/tc", Play.Printed("click LookPanel FollowCharacter"));
        Assert.Contains("URL geöffnet: https://promo.example/tc", Play.Printed("click LookPanel PromoCharacter"));
        // The shop then refuses "Folge TC" as already done.
        Assert.Contains("Du kannst diesen Gegenstand nicht freischalten! Schon vorhanden", Unlock("Folge TC", "show"));
    }

    [Fact]
    public void BeforeConnectingTheShopOffersOnlyTheConnection()
    {
        Play.Start();
        var screen = Play.Do("click UI SwitchToPanel ShopPanel", "show");
        // Before connecting, exactly one free-stuff row is shown, titled Verbinden, and the main
        // menu has no deal panel.
        Assert.Single(Object.FindObjectsOfType<UIFreeStuffItem>());
        Assert.Contains("Title: Verbinden", screen);
        Assert.DoesNotContain("[DealPanel]", Play.Do("click UI SwitchToPanel MainMenuPanel", "show"));
        Unlock("Verbinden");
        Assert.True(Game.User.IsConnected);
        // Unlocking it connects the user, and the main menu then shows 11 deals.
        Assert.Contains("DealCount: 11", Play.Do("show"));
    }

    [Fact]
    public void EachKindOfFreeStuffPaysOnce()
    {
        Play.Start();
        Play.Connect();
        Unlock("Folge den Runnern");
        // Following the runners pays 50 and switches that row to the check sprite, while a follow
        // not yet taken keeps the money sign.
        Assert.Equal(550, Game.User.Yuuros);
        Assert.Equal(Game.ItemCheckSign, Sign("Folge den Runnern"));
        Assert.Equal(Game.ItemMoneySign, Sign("Folge Oz"));

        // The video is reported shown and watched on the next frame, which pays 25.
        Assert.Contains("Werbevideo läuft", Unlock("Video ansehen"));
        Assert.Equal(575, Game.User.Yuuros);
        // The apps page pays 30; the offer wall, opened next, pays nothing.
        Assert.Contains("URL geöffnet: https://social.example/exampleapps/", Unlock("Unsere Apps"));
        Assert.Equal(605, Game.User.Yuuros);
        Assert.Contains("Angebotswand geöffnet", Unlock("Angebote"));
        Assert.Equal(605, Game.User.Yuuros);
        Assert.Contains("DealCount: 8", Play.Do("click UI SwitchToPanel MainMenuPanel", "show"));
    }

    [Fact]
    public void TheTweetOfAnAdPaysItsPrice()
    {
        Play.Start();
        Play.Connect();
        Play.Do("click UI SwitchToPanel ShopPanel");
        // The row is picked by Id 99 rather than by name.
        Object.FindObjectsOfType<UIFreeStuffItem>().First(r => r.Associated.Id == 99).Unlock();
        var screen = Play.Do("wait 0.1", "click ShopPanel UnlockItem", "show");
        Assert.Contains("[TweetOverlay]", screen);
        Assert.Contains("QuestionText: Magst du Limo?", screen);
        Assert.Contains("Costs: 30", screen);
        Assert.Contains("getweetet: Beim Rennen trinke ich #YuuLimo!", Play.Printed("click TweetOverlay SendTweet", "wait 0.1"));
        // Sending the tweet pays its price of 30, 500 to 530, and closes the overlay.
        Assert.Equal(530, Game.User.Yuuros);
        Assert.DoesNotContain("[TweetOverlay]", Play.Do("show"));
    }

    [Fact]
    public void APowerUpBoughtIsOfferedForTheRunAndTooFewYuurosAreRefused()
    {
        Play.Start();
        Play.Connect();
        Play.Do("click UI SwitchToPanel PowerUpsPanel");
        var leatherback = Object.FindObjectsOfType<UIPowerUpsItem>().First(i => i.Associated.Name == "Lederjacke");
        // Five purchases spend all 500 Yuuros; a sixth is refused with a message and Owned stays
        // at 5.
        for (int i = 0; i < 5; i++)
        {
            leatherback.Unlock();
            Play.Do("click PowerUpsPanel UnlockItem", "wait 0.1");
        }
        Assert.Equal(0, Game.User.Yuuros);
        Assert.Equal(5, leatherback.Associated.Owned);
        leatherback.Unlock();
        Assert.Contains("MessageText: Du kannst dieses Powerup nicht freischalten!", Play.Do("click PowerUpsPanel UnlockItem", "wait 0.1", "show"));
        Assert.Equal(5, leatherback.Associated.Owned);

        var screen = Play.Do("click UI SwitchToPanel PowerUpsSelectionPanel", "wait 0.04", "show");
        // The selection panel offers only the owned power-up, not chosen until ToggleActive is
        // clicked on its clone.
        Assert.Single(Object.FindObjectsOfType<UIPowerUpsItemActivate>());
        Assert.Contains("Title: Lederjacke", screen);
        Assert.Contains("Owned: 5x", screen);
        Assert.DoesNotContain("Gewählt", screen);
        Assert.Contains("IsActiveSign: Gewählt", Play.Do("click PowerUpChoice(Clone) ToggleActive", "show"));
        Play.Do("click Game StartGame");
        Assert.Equal(new[] { leatherback.Associated.Id }, Game.CurrentGame.UsedPowerups);
    }
}
