/*
 * Checks the account side of the example through typed commands: connecting, picking up a saved
 * user at a new start, sending a run stored while offline, highscores, statistics, achievements
 * and the reset from the settings. Each test begins with Play.Start, which gives it a fresh data
 * folder and leaves it on the main menu. Play.Start(again: true) restarts in the same folder, so
 * anything the test expects afterwards must have been saved there. Progress comes from Play.Run,
 * the Jumps helper and the BaseCharacter Kill command. Results are read from the text that show
 * returns or from Game.Instance directly.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Client;
using UnityEngine;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Evaluated on every use, so nothing from an earlier start is cached in this class.
    /// </summary>
    static Game Game => Game.Instance;

    // Each jump lands before the next starts.
    static void Jumps(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Game.CurrentCharacter.StartJump();
            // The do form runs at least one frame before the velocity check, so the wait begins
            // only after the jump has had a frame to start; the loop ends once vertical velocity
            // is exactly zero again.
            do
                Host.Frame();
            while (Game.CurrentCharacter.GetComponent<Rigidbody2D>().velocity.y != 0);
        }
    }

    [Fact]
    public void ConnectBringsTheAccountAndItsNewAppInfo()
    {
        Play.Start();
        // The connect panel and its indicator appear at once; within the 0.1 second wait the
        // connection completes, the main menu returns and the indicator is gone.
        var screen = Play.Do("click Game OpenAuthPanel", "show");
        Assert.Contains("[ConnectPanel]", screen);
        Assert.Contains("ConnectIndicator: Verbinde ...", screen);
        screen = Play.Do("wait 0.1", "show");
        Assert.Contains("[MainMenuPanel]", screen);
        Assert.Contains("YuurosOverlay: 500", screen);
        Assert.DoesNotContain("ConnectIndicator", screen);
        Assert.True(Game.User.IsConnected);
        Assert.StartsWith("Runner", Game.User.DisplayName);
        // After connecting, only characters 1 and 2 are unlocked, and shop item 21 and characters
        // 3 and 7 carry the values checked here.
        Assert.Equal(new[] { 1, 2 }, Game.Characters.Where(c => c.IsUnlocked).Select(c => c.Id));
        Assert.Equal(50, Game.ShopItems.Single(i => i.Id == 21).Costs);
        Assert.Equal("https://promo.example/chris", Game.Characters.Single(c => c.Id == 3).PromoLink);
        Assert.Equal("bibi", Game.Characters.Single(c => c.Id == 7).TwitterHandle);
        Assert.Contains("URL geöffnet: https://apps.example/yuu-neu", Play.Printed("click NewAppOverlay OpenApp"));
    }

    [Fact]
    public void ASavedUserIsVerifiedAtANewStart()
    {
        Play.Start();
        Play.Connect();
        var id = Game.User.Id;
        // No Connect after this restart: the user must still be connected, with the same Id and
        // 500 Yuuros.
        Play.Start(again: true);
        Assert.True(Game.User.IsConnected);
        Assert.Equal(id, Game.User.Id);
        Assert.Equal(500, Game.User.Yuuros);
    }

    [Fact]
    public void AStoredGameIsSentAfterConnectAndItsFileGoes()
    {
        Play.Start();
        // Killed before any connection, the run leaves exactly one file in the games folder.
        Play.Run(0.5f, kill: true);
        Assert.Single(Directory.GetFiles(Path.Combine(Play.Data, "games")));
        Play.Connect();
        // The extra 0.1 seconds after Connect lets the stored game go out; then the folder must be
        // empty.
        Host.Run(0.1f);
        Assert.Empty(Directory.GetFiles(Path.Combine(Play.Data, "games")));
        Assert.Contains("Gesamt: 0:00:00", Play.Do("click UI SwitchToPanel StatisticsPanel", "show"));
    }

    [Fact]
    public void HighscoresShowTheSentScoreWorldAndFriends()
    {
        Play.Start();
        Play.Connect();
        Play.Run(0.2f);
        // Cameras are set mid-run so that views grow in the remaining half second.
        Game.CollectedCameras = 20;
        Play.Do("wait 0.5", "click BaseCharacter Kill", "wait 0.1");
        // The cast truncates before grouping: 12345.9 views become 12345, shown as 12,345 where
        // the culture groups with commas.
        var points = ((long)Game.LastGame.GatheredViews).ToString("#,0");
        Assert.Contains("Backend: Lauf getweetet", Play.Printed("click Game TweetLastGame", "wait 0.1"));

        Play.Do("click Game BackToMenu", "click UI SwitchToPanel HighscoresPanel", "wait 0.1");
        var table = Play.Find<HighscoresTable>("HighscoresPanel");
        Assert.Equal(points, table.Rows.First(r => r.Name == Game.User.DisplayName).ViewsText.text);
        Assert.Equal(points, table.YouRow.ViewsText.text);
        // In the friends list the user stands alone: the second row has no name and the user's own
        // row shows place 1.
        Play.Do("click HighscoresPanel SwitchToFriends");
        Assert.Equal(Game.User.DisplayName, table.Rows[0].Name);
        Assert.Null(table.Rows[1].Name);
        Assert.Equal(1, table.YouRow.Place);
    }

    [Fact]
    public void StatisticsShowTheLastTheHighestAndTheTotalAcrossStarts()
    {
        Play.Start();
        // Two runs with two jumps and then one; after the restart, last 1, best 2 and total 3 must
        // come from saved statistics.
        Play.Run(0.1f);
        Jumps(2);
        Play.Do("click BaseCharacter Kill", "wait 0.1");
        Play.Run(0.1f);
        Jumps(1);
        Play.Do("click BaseCharacter Kill", "wait 0.1");
        Play.Start(again: true);

        var jumps = Host.Find("Jumps");
        Play.Do("click UI SwitchToPanel StatisticsPanel");
        Assert.Equal(new[] { "1", "2", "3" }, new[] { "Letzter", "Bester", "Gesamt" }.Select(t => jumps.transform.FindChild(t).GetComponent<UnityEngine.UI.Text>().text));
        var runtime = Host.Find("Runtime").transform.FindChild("Gesamt").GetComponent<UnityEngine.UI.Text>().text;
        Assert.Equal("0:00:04", runtime);
    }

    [Fact]
    public void AchievementsAreGroupedWithProgressFromPlayAndFromTheBackend()
    {
        Play.Start();
        Play.Connect();
        // Jumps of 4, 4 and 3 add up to 11, which the panel shows against both the 10 and the 500
        // target.
        foreach (var jumps in new[] { 4, 4, 3 })
        {
            // Four jumps fit into the first, safe sections of a run.
            Play.Run(0.1f);
            Jumps(jumps);
            Play.Do("click BaseCharacter Kill", "wait 0.1");
        }
        Play.Start(again: true);

        var screen = Play.Do("click UI SwitchToPanel AchievementsPanel", "wait 0.04", "show");
        Assert.Contains("ProgressInfo: 11 / 10 Sprünge", screen);
        Assert.Contains("ProgressInfo: 11 / 500 Sprünge", screen);
        Assert.Contains("TitleText: Kammerjäger", screen);
        // Splitting on a marker gives one piece more than it has matches, so subtracting one
        // counts them: five achievement rows and four locked panels.
        Assert.Equal(5, screen.Split("[AchievementRow").Length - 1);
        Assert.Equal(4, screen.Split("[LockedPanel").Length - 1);
    }

    [Fact]
    public void DisconnectAndTheTutorialResetClearTheSettings()
    {
        Play.Start();
        Play.Connect();
        Play.Run(0.1f, kill: true);
        // A room is given and another selected so that the reset has something to undo.
        Game.Rooms[1].Owned = 1;
        Game.User.SelectedRoomId = 5;
        var screen = Play.Do("click Game BackToMenu", "click UI SwitchToPanel SettingsPanel", "show");
        Assert.Contains("[DisconnectButton]", screen);
        Assert.Contains("[ResetTutorialsButton]", screen);

        screen = Play.Do("click Game Disconnect", "click Game ResetTutorials", "show");
        Assert.DoesNotContain("[DisconnectButton]", screen);
        Assert.DoesNotContain("[ResetTutorialsButton]", screen);
        // After Disconnect and ResetTutorials, room 4 is selected and only items 1, 2 and 4 stay
        // owned, so the room given above is taken back.
        Assert.Equal(4, Game.User.SelectedRoomId);
        Assert.Equal(new[] { 1, 2, 4 }, Game.AllItems.Where(i => i.Owned > 0).Select(i => i.Id));
        Assert.DoesNotContain("Folge", Play.Do("click UI SwitchToPanel ShopPanel", "show"));
    }
}
