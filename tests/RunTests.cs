/*
 * Drives single runs of the example and checks their mechanics: from the start of a run to the
 * game-over overlay and back to the menu, how views grow, jumping an obstacle, enemy hits, the
 * power-ups, pausing, and storing a run that cannot be sent. Time is stepped with Host.Run and
 * Host.Frame, and tests reach into Game.Instance to set cameras or to own power-ups. Play.Enemy
 * places a box-shaped enemy with its bottom edge at y -3.32 in front of the runner. ObstacleAhead
 * steps frame by frame until an obstacle comes within a chosen lead, which lets a test time a tap.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Client;
using UnityEngine;
using Xunit;

public class RunTests
{
    static Game Game => Game.Instance;

    [Fact]
    public void ARunGoesFromPlayToTheGameOverOverlay()
    {
        Play.Start();
        // One second in, a tap and a LeftControl key are sent; the test later expects exactly one
        // jump to be counted.
        Play.Do("click UI SwitchToPanel PowerUpsSelectionPanel", "click Game StartGame", "wait 1", "tap", "key LeftControl");
        var screen = Play.Do("show");
        Assert.Contains("[InGamePanel]", screen);
        Assert.Contains("Views: " + Game.GatheredViews.ToString("#,0"), screen);
        // One second at a time until the game-over overlay shows, giving up after 120 seconds so a
        // run that never ends cannot hang the test.
        for (int second = 0; second < 120 && !Game.UI.GameOverOverlay.activeInHierarchy; second++)
            Host.Run(1);

        Assert.True(Game.CurrentCharacter.IsDead);
        Assert.True(Game.LastGame.RunTime > 5, "the first two sections have no obstacle, more come");
        Assert.Equal(1, Game.LastGame.JumpsMade);
        // Collecting a camera after death must leave the last game's count unchanged.
        var cameras = Game.LastGame.CollectedCameras;
        Game.CurrentCharacter.CollectCamera();
        Assert.Equal(cameras, Game.LastGame.CollectedCameras);
        Assert.True(Game.HasDoneTutorials);
        Host.Run(1.1f);
        // After 1.1 more seconds the overlay shows the views cast to int and grouped.
        Assert.Contains("ViewsText: " + ((int)Game.LastGame.GatheredViews).ToString("#,0"), Play.Do("show"));

        Play.Do("click Game BackToMenu");
        Assert.Empty(Object.FindObjectsOfType<Character>());
        Assert.Contains("[MainMenuPanel]", Play.Do("show"));
    }

    [Fact]
    public void ViewsGrowWithTheCamerasAndAViewbot()
    {
        Play.Start();
        Play.Run();
        // Sets the camera count, runs 0.04 seconds and returns the views added: 0 with no cameras,
        // more with 4 than with 2, and, after a viewbot, more than ten times the two-camera gain.
        double Gain(int cameras)
        {
            Game.CollectedCameras = cameras;
            var before = Game.GatheredViews;
            Host.Run(0.04f);
            return Game.GatheredViews - before;
        }
        Assert.Equal(0, Gain(0));
        var two = Gain(2);
        Assert.True(Gain(4) > two && two > 0);
        Game.CurrentCharacter.CollectViewbot();
        Assert.True(Gain(2) > 10 * two);
    }

    // Runs until the first obstacle is that long ahead of the runner; enemies on the way cost cameras only.
    static GameObject ObstacleAhead(float seconds)
    {
        while (true)
        {
            // Held at 1 on every frame, so an enemy hit on the way only costs cameras instead of
            // ending the run, as the hit tests show.
            Game.CollectedCameras = 1;
            // The nearest object named TheObstacle still right of x 0.8, the point this helper
            // measures from; obstacles already passed are ignored.
            var obstacle = Object.FindObjectsOfType<GameObject>().Where(g => g.name == "TheObstacle" && g.transform.position.x > 0.8f).OrderBy(g => g.transform.position.x).FirstOrDefault();
            // Lead is counted at 7 units per second: for 0.5 seconds the obstacle is returned once
            // it is under 3.5 units beyond x 0.8.
            if (obstacle != null && obstacle.transform.position.x - 0.8f < 7 * seconds)
                return obstacle;
            Host.Frame();
        }
    }

    [Fact]
    public void ATapHalfASecondAheadClearsTheObstacleThatEndsARunWithout()
    {
        Play.Start();
        Play.Run();
        ObstacleAhead(0.5f);
        Host.Run(1);
        // Without a tap, the obstacle half a second ahead kills the runner within one second.
        Assert.True(Game.CurrentCharacter.IsDead);

        Play.Run();
        var obstacle = ObstacleAhead(0.5f);
        Play.Do("tap");
        Host.Run(1);
        Assert.False(Game.CurrentCharacter.IsDead);
        // With a tap at that moment the runner lives and the obstacle ends up behind, left of x
        // -0.8.
        Assert.True(obstacle.transform.position.x < -0.8f);
    }

    [Fact]
    public void AHeldPressRisesHigherThanATapAndAirJordansHigherStill()
    {
        Play.Start();
        // Starts a run, waits 2 seconds, sends the given tap and returns the peak y over the next
        // 60 frames.
        float Highest(string tap)
        {
            Play.Run(2);
            Play.Do(tap);
            float highest = float.MinValue;
            for (int frame = 0; frame < 60; frame++)
            {
                Host.Frame();
                highest = System.Math.Max(highest, Game.CurrentCharacter.transform.position.y);
            }
            return highest;
        }
        var tapped = Highest("tap");
        var held = Highest("tap 0.4");
        var airJordans = Game.PowerUps.Single(p => p.Name == "Air Jordans");
        // Owned and activated only after the first two measurements, so it acts on the third run
        // alone.
        airJordans.Owned = 1;
        airJordans.IsActive = true;
        Assert.True(held > tapped);
        Assert.True(Highest("tap 0.4") > held);
    }

    [Fact]
    public void AHitCostsTheCamerasAndLeatherbackHalvesTheLoss()
    {
        Play.Start();
        Play.Run();
        Game.CollectedCameras = 6;
        Play.Enemy(0.4f, 1.2f);
        // Six cameras and an enemy just ahead: after 0.04 seconds all cameras are gone, yet the
        // runner lives.
        Host.Run(0.04f);
        Assert.Equal(0, Game.CollectedCameras);
        Assert.False(Game.CurrentCharacter.IsDead);

        var leatherback = Game.PowerUps.Single(p => p.Name == "Lederjacke");
        leatherback.Owned = 1;
        leatherback.IsActive = true;
        Play.Run();
        // Starting the run takes the owned jacket and records its Id as used.
        Assert.Equal(0, leatherback.Owned);
        Assert.Equal(new[] { leatherback.Id }, Game.CurrentGame.UsedPowerups);
        Game.CollectedCameras = 6;
        Play.Enemy(0.4f, 1.2f);
        Host.Run(0.04f);
        // With the jacket, the same hit costs half: 6 cameras become 3.
        Assert.Equal(3, Game.CollectedCameras);
    }

    [Fact]
    public void AHitWithoutCamerasPushesTheRunnerOff()
    {
        Play.Start();
        Play.Run();
        var enemy = Play.Enemy(0.4f, 1.2f);
        Host.Run(0.1f);
        // With no cameras, the same enemy kills the runner and the game-over overlay shows.
        Assert.True(Game.CurrentCharacter.IsDead);
        Assert.True(Game.UI.GameOverOverlay.activeInHierarchy);

        // a character that the catalogue lacks runs in the default look, and is hit and dies alike
        Object.Destroy(enemy);
        Game.User.SelectedCharacterId = 0;
        Play.Run();
        Game.CollectedCameras = 1;
        Play.Enemy(0.4f, 1.2f);
        // Console output during the hit and the kill is captured so that no line with "Fehler" may
        // appear.
        var printed = Play.Printed("wait 0.04", "click BaseCharacter Kill", "wait 0.1");
        Assert.Equal(0, Game.CollectedCameras);
        Assert.True(Game.CurrentCharacter.IsDead);
        Assert.DoesNotContain("Fehler", printed);
    }

    [Fact]
    public void AnEnemyBeatenFromAboveShrinksAndCounts()
    {
        Play.Start();
        Play.Run();
        Game.CollectedCameras = 2;
        // An enemy only 0.03 tall at x 0; it must get a Shrink component, leave the cameras at 2
        // and count once, both in the game and under the PlayerPrefs key GameStats_KillEnemy.
        var enemy = Play.Enemy(0, 0.03f);
        Host.Run(0.04f);
        Assert.NotNull(enemy.GetComponent<Shrink>());
        Assert.Equal(2, Game.CollectedCameras);
        Assert.Equal(1, Game.CurrentGame.BeatenEnemies);
        Assert.Equal(1, PlayerPrefs.GetInt("GameStats_KillEnemy"));
    }

    [Fact]
    public void TheSevenPowerUpsDoWhatTheySay()
    {
        Play.Start();
        Play.Connect();
        foreach (var powerup in Game.PowerUps)
        {
            powerup.Owned = 1;
            powerup.IsActive = true;
        }
        Play.Run();
        // With all seven owned and active, starting the run uses every one and begins with 5
        // cameras.
        Assert.Equal(7, Game.CurrentGame.UsedPowerups.Count);
        Assert.Equal(5, Game.CollectedCameras);

        Game.CurrentCharacter.CollectViewbot();
        // One viewbot adds one camera, 5 to 6.
        Assert.Equal(6, Game.CollectedCameras);

        float rate = 0.2f;
        // Each active power-up may change the spawn rate of a Viewbot goodie by reference;
        // together they double 0.2 to 0.4.
        foreach (var powerup in Game.ActivePowerUps)
            powerup.ManipulateGoodieSpawnRate(new GameObject("Viewbot"), ref rate);
        Assert.Equal(0.4f, rate);

        var views = Game.GatheredViews;
        Play.Enemy(0, 0.03f);
        Host.Run(0.04f);
        // Beating one enemy must add at least 7000 views.
        Assert.True(Game.GatheredViews - views >= 1000 * 7, "Bio-Zeichen");

        var yuuros = Game.User.Yuuros;
        Game.CollectedCameras = 200;
        // 200 cameras over 0.2 seconds must earn at least one Yuuro.
        Host.Run(0.2f);
        Assert.True(Game.User.Yuuros > yuuros, "Plus ein Yuuro");
    }

    [Fact]
    public void APauseStopsTheWorldAndResumingCountsDown()
    {
        Play.Start();
        Play.Run(0.5f);
        var screen = Play.Do("click Game PauseGame", "show");
        Assert.Contains("[PauseOverlay]", screen);
        var runTime = Game.CurrentGame.RunTime;
        // While paused, a full second passes with RunTime unchanged.
        Host.Run(1);
        Assert.Equal(runTime, Game.CurrentGame.RunTime);

        Play.Do("click Game ResumeGame", "wait 2.5");
        // After resuming, the overlay stays for a countdown: still shown at 2.5 seconds and gone
        // by 3.1.
        Assert.True(Game.UI.PauseOverlay.activeInHierarchy);
        Host.Run(0.6f);
        Assert.False(Game.UI.PauseOverlay.activeInHierarchy);
        Host.Run(0.2f);
        Assert.True(Game.CurrentGame.RunTime > runTime);
    }

    [Fact]
    public void AGameThatCannotBeSentIsStored()
    {
        Play.Start();
        Play.Run(0.5f, kill: true);
        var stored = Directory.GetFiles(Path.Combine(Play.Data, "games"));
        // Not connected, the killed run is written to games as game_, the Guid in 32 hex digits
        // without hyphens, and .dat.
        Assert.Equal("game_" + Game.LastGame.Guid.ToString("N") + ".dat", Path.GetFileName(stored.Single()));
        // Loading the file back yields the same RunTime.
        Assert.Equal(Game.LastGame.RunTime, YuuGame.LoadGame(stored[0]).RunTime);
    }
}
