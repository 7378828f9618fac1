/*
 * Holds the game's shared state behind Instance: a fixed catalog, the user and the saved last and
 * best games, all set up in Awake. StartGame clears the old run, uses up the chosen powerups and
 * places level sections and the character. ScrollWorld then moves the sections and drops the ones
 * left behind. LogGameEvent keeps lifetime counters in PlayerPrefs and updates the run and the
 * achievements. CharacterDeath closes the run, saves it and merges it into the highscores. Pausing
 * works through Time.timeScale, and resuming waits a countdown in real time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Client;
using Assets.Scripts.Client.Network;
using Assets.Scripts.Client.Powerups;

/// <summary>
/// Das Spiel: Katalog, Benutzer, der laufende Lauf und die Verbindung zum Server
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Seconds of real time Co_Resume waits before setting timeScale back to 1.
    /// </summary>
    public const float PauseDelay = 3f;
    /// <summary>
    /// StartGame refills YuuroPool with this many Yuuros for every run.
    /// </summary>
    private const int YuurosPerRun = 20;
    /// <summary>
    /// A section is destroyed once its Anchor's x drops below this value.
    /// </summary>
    private const float SectionsBehind = -10f;

    /// <summary>
    /// Set in Awake, so it points to the last Game that woke.
    /// </summary>
    public static Game Instance { get; private set; }

    public GoogleAnalyticsV3 Analytics;
    public UIManager UI;
    public GameObject MainMenuPanel;
    public GameObject CharacterPrefab;
    public GameObject[] LevelSections;

    public AudioSource AudioCollectYuuro;
    public AudioSource AudioCollectCam;
    public AudioSource AudioCollectBot;
    public AudioSource[] AudioHit;
    public AudioSource AudioSwipe;
    public AudioSource AudioClick;
    public AudioSource AudioMaleYeah;
    public AudioSource AudioDeath;

    public Sprite TeenageBackground;
    public Sprite BathBackground;
    public Sprite LivingBackground;
    public Sprite Ceiling;
    public Sprite Floor;
    public Sprite ItemMoneySign;
    public Sprite ItemCheckSign;
    public Sprite ShopConnect;
    public Sprite ShopFollowRunners;
    public Sprite ShopFollowBibi;
    public Sprite ShopFollowIblali;
    public Sprite ShopFollowTC;
    public Sprite ShopFollowChris;
    public Sprite ShopFollowRewi;
    public Sprite ShopFollowOz;
    public Sprite ShopWatchAd;

    public YuuUser User { get; private set; }
    public List<YuuCharacter> Characters { get; private set; }
    public List<YuuRoom> Rooms { get; private set; }
    public List<YuuPowerup> PowerUps { get; private set; }
    public List<YuuItem> ShopItems { get; private set; }
    public List<YuuAchievement> Achievements { get; private set; }

    /// <summary>
    /// Evaluated lazily in the order characters, rooms, powerups, shop items, so it reflects the
    /// lists when enumerated.
    /// </summary>
    public IEnumerable<YuuItem> AllItems
    {
        get { return Characters.Cast<YuuItem>().Concat(Rooms).Concat(PowerUps).Concat(ShopItems); }
    }

    public List<YuuPowerup> ActivePowerUps { get; private set; }
    public double GatheredViews { get; set; }
    public int CollectedCameras { get; set; }
    public int CollectedYuuros { get; set; }
    public int YuuroPool { get; set; }

    public Character CurrentCharacter { get; private set; }
    public YuuGame CurrentGame { get; private set; }
    public YuuGame LastGame { get; private set; }
    public YuuGame HighscoresGames { get; private set; }

    /// <summary>
    /// CharacterDeath sets the flag to 1, and ResetTutorials sets it back to 0.
    /// </summary>
    public bool HasDoneTutorials
    {
        get { return PlayerPrefs.GetInt("HasDoneTutorials", 0) == 1; }
    }

    public event EventHandler<AdvertisingFinishedEventArgs> AdvertisingFinished;

    /// <summary>
    /// Live sections from left to right: PlaceSection appends at the right, and ScrollWorld removes
    /// from the left.
    /// </summary>
    private readonly List<GameObject> sections = new List<GameObject>();

    /// <summary>
    /// The catalog copies the sprite fields and AudioDeath at this moment, so they must already be
    /// set when Awake runs.
    /// </summary>
    void Awake()
    {
        Instance = this;

        Characters = new List<YuuCharacter>
        {
            NewCharacter(1, "Junge", "Ich renne für die Views!", 0, 0),
            NewCharacter(2, "Mädchen", "Mich hält keiner auf!", 0, 0),
            NewCharacter(3, "Chris", "Kamera läuft!", 500, 25),
            NewCharacter(7, "Bibi", "Schaut mal, was ich kann!", 750, 22),
            NewCharacter(8, "Iblali", "Das wird legendär!", 750, 23),
            NewCharacter(9, "Rewi", "Los geht's!", 1000, 26),
            NewCharacter(10, "TC", "Ab ins Abenteuer!", 1000, 24)
        };
        Rooms = new List<YuuRoom>
        {
            new YuuRoom { Id = 4, Name = "Jugendzimmer", Owned = 1, Background = TeenageBackground },
            new YuuRoom { Id = 5, Name = "Badezimmer", Costs = 300, Available = 1, Background = BathBackground },
            new YuuRoom { Id = 6, Name = "Wohnzimmer", Costs = 600, Available = 1, Background = LivingBackground }
        };
        PowerUps = new List<YuuPowerup>
        {
            new YuuPowerupAirjordans { Id = 11, Name = "Air Jordans", Text = "Du springst länger." },
            new YuuPowerupBioSign { Id = 12, Name = "Bio-Zeichen", Text = "Besiegte Gegner bringen viele Views." },
            new YuuPowerupBotnet { Id = 13, Name = "Botnetz", Text = "Ab drei Kameras kommen doppelt so viele Viewbots." },
            new YuuPowerupInstantCamera { Id = 14, Name = "Sofortkamera", Text = "Du startest mit fünf Kameras." },
            new YuuPowerupLeatherback { Id = 15, Name = "Lederjacke", Text = "Ein Treffer kostet nur die Hälfte der Kameras." },
            new YuuPowerupPlusOneYuuro { Id = 16, Name = "Plus ein Yuuro", Text = "Alle zehn Millionen Views ein Yuuro." },
            new YuuPowerupRecycling { Id = 17, Name = "Recycling", Text = "Jeder Viewbot bringt eine Kamera." }
        };
        // Every powerup gets the same cost of 100 and is marked available.
        foreach (var powerup in PowerUps)
        {
            powerup.Costs = 100;
            powerup.Available = 1;
        }
        ShopItems = new List<YuuItem>
        {
            new YuuItem { Id = 20, Name = "Verbinden", Text = "Verbinde dich mit Twitter.", Available = 1, TitleImage = ShopConnect },
            new YuuItem { Id = 99, Name = "Werbung tweeten", Text = "Tweete eine Werbung und verdiene Yuuros.", Costs = -1, TitleImage = ShopWatchAd }
        };
        Achievements = new List<YuuAchievement>
        {
            NewAchievement(1, "Hüpfer", "Springe zehnmal.", 1, GameEvent.Jump, 10, "{0:#,0} / {1:#,0} Sprünge"),
            NewAchievement(2, "Känguru", "Springe fünfhundertmal.", 1, GameEvent.Jump, 500, "{0:#,0} / {1:#,0} Sprünge"),
            NewAchievement(3, "Fotograf", "Sammle fünfzig Kameras.", 2, GameEvent.CollectCamera, 50, "{0:#,0} / {1:#,0} Kameras"),
            NewAchievement(4, "Viral", "Erreiche eine Million Views.", 3, GameEvent.GetViews, 1000000, "{0:#,0} / {1:#,0} Views"),
            NewAchievement(5, "Kammerjäger", "Besiege zehn Gegner.", -1, GameEvent.KillEnemy, 10, "{0:#,0} / {1:#,0} Gegner")
        };
        ActivePowerUps = new List<YuuPowerup>();

        User = new YuuUser();
        User.Load();

        LastGame = YuuGame.LoadGame(DataPath("lastgame.dat"));
        HighscoresGames = YuuGame.LoadGame(DataPath("highscores.dat"));

        // The ad callback raises AdvertisingFinished with both the shown and watched flags, or
        // does nothing if no handler is attached.
        Supersonic.Agent.RewardedVideoClosed = (shown, watched) =>
        {
            if (AdvertisingFinished != null)
                AdvertisingFinished(this, new AdvertisingFinishedEventArgs { DidShow = shown, DidWatch = watched });
        };
    }

    YuuCharacter NewCharacter(int id, string name, string text, int costs, int followItemId)
    {
        // Free characters start owned. For example, Junge at cost 0 gets Owned 1, while Chris at
        // 500 gets Owned 0.
        return new YuuCharacter { Id = id, Name = name, Text = text, Costs = costs, Available = 1, Owned = costs == 0 ? 1 : 0, FollowItemId = followItemId, DeathSound = AudioDeath };
    }

    /// <summary>
    /// Each achievement has a single condition. Hüpfer, for example, unlocks once the Jump counter
    /// reaches 10.
    /// </summary>
    YuuAchievement NewAchievement(int id, string name, string text, int group, GameEvent type, double required, string format)
    {
        return new YuuAchievement
        {
            Id = id,
            Name = name,
            Text = text,
            Group = group,
            Conditions = new List<YuuAchievement.YuuAchievementCondition> { new YuuAchievement.YuuAchievementCondition { Type = type, Required = required, Format = format } }
        };
    }

    string DataPath(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }

    void Start()
    {
        // The login is checked with the server only when the loaded User.Id is not −1.
        if (User.Id != -1)
            Connect(RequestType.Verify);
    }

    void Update()
    {
        // Runs every frame, so the indicator always matches User.IsConnecting.
        UI.ConnectIndicator.SetActive(User.IsConnecting);
    }

    #region Account

    public void OpenAuthPanel()
    {
        UI.SwitchToPanel(UI.ConnectPanel);
        Connect(RequestType.Login);
    }

    /// <summary>
    /// On success the response is copied into the user, who is then marked connected and saved.
    /// Every stored game is sent again with the flag true, and the main menu is shown. On failure
    /// only IsConnecting is cleared and the error text is shown through the first Messages found.
    /// </summary>
    void Connect(RequestType type)
    {
        new ServerRequest(type, null, response =>
        {
            User.ParseFromDictionary(response);
            User.IsConnected = true;
            User.IsConnecting = false;
            User.Save();

            foreach (var game in YuuGame.LoadGames())
                game.SendToServer(true);

            UI.SwitchToPanel(MainMenuPanel);
        }, (errorCode, errorMsg) =>
        {
            User.IsConnecting = false;
            FindObjectOfType<Messages>().ShowMessage("Verbindung fehlgeschlagen! " + errorMsg);
        });
    }

    public void Disconnect()
    {
        User.Disconnect();
    }

    public void ResetTutorials()
    {
        PlayerPrefs.SetInt("HasDoneTutorials", 0);
        PlayerPrefs.Save();
    }

    public void TweetLastGame()
    {
        LastGame.TweetThis();
    }

    /// <summary>
    /// Only the URL is passed to the overlay before it is shown.
    /// </summary>
    public void QueueNewAppInfo(int id, string url, string imageUrl)
    {
        UI.NewAppOverlay.GetComponent<UINewApp>().AppUrl = url;
        UI.NewAppOverlay.SetActive(true);
    }

    #endregion

    #region Run

    /// <summary>
    /// The order matters. ClearRun removes the last run, and timeScale is reset because a pause may
    /// have left it at 0. LevelStarted is called only after CurrentCharacter exists.
    /// </summary>
    public void StartGame()
    {
        ClearRun();
        Time.timeScale = 1;

        CurrentGame = new YuuGame { Guid = Guid.NewGuid(), CharacterId = User.SelectedCharacterId, RoomId = User.SelectedRoomId, Timestamp = DateTime.UtcNow };
        GatheredViews = 0;
        CollectedCameras = 0;
        CollectedYuuros = 0;
        YuuroPool = YuurosPerRun;

        // A powerup must be both active and owned. Each one used costs a copy, so Owned 2 becomes
        // 1, and its id is recorded on the run.
        ActivePowerUps = PowerUps.Where(p => p.IsActive && p.Owned > 0).ToList();
        foreach (var powerup in ActivePowerUps)
        {
            powerup.Owned--;
            CurrentGame.UsedPowerups.Add(powerup.Id);
        }

        UI.GameOverOverlay.SetActive(false);
        UI.SwitchToPanel(UI.IngamePanel);

        // The first copy goes to (−2.56, 0, 0) and the second to the first copy's Anchor.
        PlaceSection(LevelSections[0]);
        PlaceSection(LevelSections[0]);

        var character = Instantiate(CharacterPrefab);
        character.name = "BaseCharacter";
        CurrentCharacter = character.GetComponent<Character>();

        foreach (var powerup in ActivePowerUps)
            powerup.LevelStarted();

        Analytics.LogEvent("Game", "Start", CurrentGame.CharacterId.ToString(), CurrentGame.RoomId);
    }

    void ClearRun()
    {
        sections.ForEach(Destroy);
        sections.Clear();

        if (CurrentCharacter != null)
            Destroy(CurrentCharacter.gameObject);
    }

    /// <summary>
    /// Each prefab needs a child named "Anchor", which marks where the next section starts.
    /// </summary>
    void PlaceSection(GameObject prefab)
    {
        var last = sections.LastOrDefault();
        var section = Instantiate(prefab);
        section.transform.position = last == null ? new Vector3(-2.56f, 0, 0) : last.transform.FindChild("Anchor").position;
        sections.Add(section);
    }

    public void SpawnNextSection()
    {
        // The integer Range excludes its upper bound, so any index from 0 to Length − 1 can come
        // up. LevelSections must not be empty.
        PlaceSection(LevelSections[UnityEngine.Random.Range(0, LevelSections.Length)]);
    }

    /// <summary>
    /// Everything moves left by distance, then only sections at the front are checked. An Anchor at
    /// −9 moved by 2 lands at −11 and is destroyed, and the loop stops at the first Anchor still at
    /// −10 or more.
    /// </summary>
    public void ScrollWorld(float distance)
    {
        foreach (var section in sections)
            section.transform.position -= new Vector3(distance, 0, 0);

        while (sections.Count > 0 && sections[0].transform.FindChild("Anchor").position.x < SectionsBehind)
        {
            Destroy(sections[0]);
            sections.RemoveAt(0);
        }
    }

    /// <summary>
    /// The key is built from the enum name, such as "GameStats_Jump", and stores a whole-number
    /// counter.
    /// </summary>
    public void LogGameEvent(GameEvent evt)
    {
        var key = "GameStats_" + evt;
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
        CountGameEvent(evt, 1);
    }

    /// <summary>
    /// The running total is kept as a string and parsed back each time, so "2.5" plus 1.5 is stored
    /// as "4".
    /// </summary>
    public void LogGameEvent(GameEvent evt, double value)
    {
        var key = "GameStats_" + evt;
        PlayerPrefs.SetString(key, (double.Parse(PlayerPrefs.GetString(key, "0")) + value).ToString());
        CountGameEvent(evt, value);
    }

    /// <summary>
    /// Counts the event once, then also logs it to analytics under the given name.
    /// </summary>
    public void LogGameEvent(GameEvent evt, string name)
    {
        LogGameEvent(evt);
        Analytics.LogEvent("Game", evt.ToString(), name, 1);
    }

    /// <summary>
    /// The run's counters change only while a run is active. Jump, KillEnemy and CollectCamera
    /// always add one whatever the value, and RunTime adds the value. Achievements update even
    /// outside a run, and IsUnlocked needs every condition met. For example, Hüpfer at 9 unlocks on
    /// the next jump.
    /// </summary>
    void CountGameEvent(GameEvent evt, double value)
    {
        if (CurrentGame != null)
        {
            switch (evt)
            {
                case GameEvent.Jump:
                    CurrentGame.JumpsMade++;
                    break;
                case GameEvent.KillEnemy:
                    CurrentGame.BeatenEnemies++;
                    break;
                case GameEvent.CollectCamera:
                    CurrentGame.CollectedCameras++;
                    break;
                case GameEvent.RunTime:
                    CurrentGame.RunTime += value;
                    break;
            }
        }

        foreach (var achievement in Achievements)
        {
            foreach (var condition in achievement.Conditions.Where(c => c.Type == evt))
                condition.Current += value;

            achievement.IsUnlocked = achievement.Conditions.All(c => c.Current >= c.Required);
        }
    }

    public void CharacterDeath()
    {
        foreach (var powerup in ActivePowerUps)
        {
            powerup.CharacterDied();
            powerup.LevelEnded();
        }

        // Views and Yuuros come from Game's own counters, because CountGameEvent does not track
        // them on the run.
        CurrentGame.GatheredViews = GatheredViews;
        CurrentGame.CollectedYuuros = CollectedYuuros;
        LastGame = CurrentGame;
        // Clearing CurrentGame means later events no longer change the finished run.
        CurrentGame = null;
        LastGame.Save(DataPath("lastgame.dat"));

        // Each field keeps its own maximum, so one record can mix values from different runs. For
        // example, 500 views from one run can sit with 40 jumps from another.
        HighscoresGames = HighscoresGames ?? new YuuGame();
        HighscoresGames.GatheredViews = Math.Max(HighscoresGames.GatheredViews, LastGame.GatheredViews);
        HighscoresGames.CollectedCameras = Math.Max(HighscoresGames.CollectedCameras, LastGame.CollectedCameras);
        HighscoresGames.CollectedYuuros = Math.Max(HighscoresGames.CollectedYuuros, LastGame.CollectedYuuros);
        HighscoresGames.BeatenEnemies = Math.Max(HighscoresGames.BeatenEnemies, LastGame.BeatenEnemies);
        HighscoresGames.JumpsMade = Math.Max(HighscoresGames.JumpsMade, LastGame.JumpsMade);
        HighscoresGames.RunTime = Math.Max(HighscoresGames.RunTime, LastGame.RunTime);
        HighscoresGames.Save(DataPath("highscores.dat"));

        LastGame.SendToServer();

        // The first completed run marks the tutorials as done.
        PlayerPrefs.SetInt("HasDoneTutorials", 1);
        PlayerPrefs.Save();

        UI.GameOverOverlay.SetActive(true);
        Analytics.LogEvent("Game", "Death", LastGame.CharacterId.ToString(), (long)GatheredViews);
    }

    public void PauseGame()
    {
        Time.timeScale = 0;
        UI.PauseOverlay.SetActive(true);
    }

    public void ResumeGame()
    {
        StartCoroutine(Co_Resume());
    }

    /// <summary>
    /// It waits on realtimeSinceStartup because scaled time is frozen at timeScale 0. It yields one
    /// frame at a time until PauseDelay seconds have passed.
    /// </summary>
    IEnumerator Co_Resume()
    {
        UI.PauseOverlay.GetComponent<UIPause>().StartCountdown();

        var end = Time.realtimeSinceStartup + PauseDelay;
        while (Time.realtimeSinceStartup < end)
            yield return null;

        UI.PauseOverlay.SetActive(false);
        Time.timeScale = 1;
    }

    /// <summary>
    /// timeScale goes back to 1 in case the game was paused, and both overlays are hidden.
    /// </summary>
    public void BackToMenu()
    {
        ClearRun();
        Time.timeScale = 1;
        UI.GameOverOverlay.SetActive(false);
        UI.PauseOverlay.SetActive(false);
        UI.SwitchToPanel(MainMenuPanel);
    }

    #endregion
}
