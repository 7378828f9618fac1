/*
 * Builds the game's two scenes in code instead of loading them from scene files. Each builder
 * makes objects with Obj, attaches scripts with Add, which also queues every script, and sets the
 * fields the scene depends on by hand. Buttons, labels, panels and overlays come from small
 * helpers, and every detached template goes through Host.Prefab. A builder ends with FillAll,
 * which gives every public UnityEngine.Object field still left null in a queued script a blank
 * child object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The game's two scenes as Unity's editor would hold them: the objects, their scripts, the inspector's wiring; art is blank.
public static class Scenes
{
    /// <summary>
    /// Scripts waiting for their next fill: Add and Blank append to it, and FillAll works through
    /// it and then empties it.
    /// </summary>
    static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();

    /// <summary>
    /// Only the three rectangles, the white colour, a period of 1 and a step of 0.1 are set by
    /// hand; LoadScene and every other UILoading field come from FillAll.
    /// </summary>
    public static void Loading()
    {
        var root = Obj("Loading");
        Add<LoadScene>(root);
        var animation = Add<UILoading>(root);
        animation.Rectangle1 = Obj("Rectangle1", root, typeof(Image));
        animation.Rectangle2 = Obj("Rectangle2", root, typeof(Image));
        animation.Rectangle3 = Obj("Rectangle3", root, typeof(Image));
        animation.Color = new Color(1, 1, 1);
        animation.Period = 1;
        animation.Step = 0.1f;
        FillAll();
    }

    /// <summary>
    /// Game is created first, so later lines can hand its Analytics component to UIManager and
    /// store the panels on it.
    /// </summary>
    public static void MainScene()
    {
        var game = Add<Game>(Obj("Game"));
        game.Analytics = game.gameObject.AddComponent<GoogleAnalyticsV3>();

        Add<EventSystem>(Obj("EventSystem"));
        Add<Messages>(Obj("Messages"));

        var root = Obj("UI");
        var ui = Add<UIManager>(root);
        ui.Analytics = game.Analytics;
        game.UI = ui;
        // This panel is also the one Panel's back action looks up by its name, "MainMenuPanel",
        // under the UI root.
        var main = game.MainMenuPanel = Panel(root, ui, "MainMenuPanel", "Yuu Runner");
        var deals = Add<DealDisplay>(Obj("Deals", main));
        deals.DealPanel = Obj("DealPanel", deals.gameObject);
        deals.TextComponent = Label(deals.DealPanel, "DealCount", string.Empty);

        var look = Add<MenuYuulook>(Panel(root, ui, "LookPanel", "Look"));
        look.CharacterPanel = Obj("CharacterPanel", look.gameObject);
        look.CharacterSpeech = Label(look.CharacterPanel, "CharacterSpeech", string.Empty);
        look.CharacterFollow = Button(look.CharacterPanel, "FollowButton", "Folgen");
        look.CharacterFollow.AddComponent<Image>();
        look.CharacterPromo = Button(look.CharacterPanel, "PromoButton", "Promo");
        look.RoomPanel = Obj("RoomPanel", look.gameObject);
        look.UnlockedSelect = Button(look.gameObject, "SelectButton", "Auswählen");
        look.LockedSelect = Button(look.gameObject, "UnlockButton", "Freischalten");
        look.LockedCostsText = Label(look.LockedSelect, "Costs", string.Empty);

        var shop = Add<UIFreeStuff>(Panel(root, ui, "ShopPanel", "Gratis Yuuros"));
        shop.FreestuffPrefab = Item<UIFreeStuffItem>("FreeStuffItem");
        // Question returns the container and fills the panel's description and cost fields through
        // its out parameters in the same call.
        shop.UnlockQuestion = Question(shop.gameObject, out shop.UnlockDesc, out shop.UnlockMoney);
        shop.Tweeting = Add<UITweet>(Obj("TweetOverlay", shop.gameObject));
        shop.Tweeting.gameObject.SetActive(false);

        var powerups = Add<UIPowerUps>(Panel(root, ui, "PowerUpsPanel", "Powerups"));
        powerups.PowerupPrefab = Item<UIPowerUpsItem>("PowerUpItem");
        powerups.UnlockQuestion = Question(powerups.gameObject, out powerups.UnlockDesc, out powerups.UnlockMoney);

        ui.PowerupSelectionPanel = Panel(root, ui, "PowerUpsSelectionPanel", "Powerups wählen");
        var choice = Item<UIPowerUpsItemActivate>("PowerUpChoice");
        // Item returns the prefab GameObject, so the script is fetched from it here to get its
        // IsActiveSign before the prefab goes to UIPowerUpsActivate.
        choice.GetComponent<UIPowerUpsItemActivate>().IsActiveSign = Label(choice, "IsActiveSign", "Gewählt").gameObject;
        Add<UIPowerUpsActivate>(ui.PowerupSelectionPanel).PowerupPrefab = choice;
        Add<UIAchievements>(Panel(root, ui, "AchievementsPanel", "Erfolge")).AchievementPrefab = Item<UIAchievementRow>("AchievementRow");

        var highscores = Add<HighscoresTable>(Panel(root, ui, "HighscoresPanel", "Bestenliste"));
        highscores.Rows = new List<UIHighscoreRow>();
        // Ten UIHighscoreRow children are created, one per highscore line.
        for (int i = 0; i < 10; i++)
            highscores.Rows.Add(Add<UIHighscoreRow>(Obj("Row", highscores.gameObject)));

        var statistics = Panel(root, ui, "StatisticsPanel", "Statistik");
        // The object's name also becomes the row's Statistic key. With "#,0" each value is shown
        // with thousands grouping and no decimals, so 12345 prints as "12,345" under a culture
        // that uses commas.
        foreach (var statistic in new[] { "Views", "Cameras", "Yuuros", "Enemies", "Jumps", "Runtime" })
        {
            var row = Add<StatisticsRow>(Obj(statistic, statistics));
            row.Statistic = statistic;
            row.Format = "#,0";
            row.LastTextComponent = Label(row.gameObject, "Letzter", string.Empty);
            row.HighestTextComponent = Label(row.gameObject, "Bester", string.Empty);
            row.TotalTextComponent = Label(row.gameObject, "Gesamt", string.Empty);
        }

        Add<UICredits>(Panel(root, ui, "CreditsPanel", "Credits")).gameObject.AddComponent<Text>().text = "Ein Spiel des Yuu-Teams";
        var settings = Add<HideResetButtons>(Panel(root, ui, "SettingsPanel", "Einstellungen"));
        settings.TutorialButtons = Button(settings.gameObject, "ResetTutorialsButton", "Tutorials zurücksetzen");
        settings.TwitterButtons = Button(settings.gameObject, "DisconnectButton", "Twitter trennen");
        ui.ConnectPanel = Panel(root, ui, "ConnectPanel", "Verbinde mit Twitter ...");
        ui.ShopPanel = shop.gameObject;

        // Its title is empty, and Panel gives neither this panel nor the main menu a NavigateBack.
        var ingame = ui.IngamePanel = Panel(root, ui, "InGamePanel", string.Empty);
        Add<TextViews>(Obj("Views", ingame, typeof(Text)));
        Add<TextCameras>(Obj("Cameras", ingame, typeof(Text)));
        Button(ingame, "PauseButton", "Pause");

        ui.TwitterButton = Button(root, "TwitterButton", "Twitter");
        Add<TextYuuros>(ui.YuurosOverlay = Obj("YuurosOverlay", root, typeof(Text)));
        ui.ConnectIndicator = Label(root, "ConnectIndicator", "Verbinde ...").gameObject;
        // The assignment inside the argument stores the overlay on UIManager, and Overlay adds its
        // title and deactivates it in the same step.
        var gameOver = Add<UIGameover>(Overlay(ui.GameOverOverlay = Obj("GameOverOverlay", root), "Game Over"));
        gameOver.TweetButton = Button(gameOver.gameObject, "TweetButton", "Tweeten");
        gameOver.YuurosLockedOverlay = Label(gameOver.gameObject, "YuurosLocked", "Verbinde dich, um Yuuros zu sammeln").gameObject;
        Add<UIPause>(Overlay(ui.PauseOverlay = Obj("PauseOverlay", root), "Pause"));
        Add<UINewApp>(Overlay(ui.NewAppOverlay = Obj("NewAppOverlay", root), "Neue App!"));
        Overlay(ui.SaveMeOverlay = Obj("SaveMeOverlay", root), "Rette mich");
        Overlay(ui.RateMeOverlay = Obj("RateMeOverlay", root), "Bewerte uns");

        game.CharacterPrefab = Character();
        // An empty array is not null, so Fill(game) leaves LevelSections alone instead of giving
        // it a blank child. Game still gets its blank sprites and sounds before the sections are
        // built, and the real pair replaces the array afterwards.
        game.LevelSections = new GameObject[0];
        Fill(game);
        // These are listed in the same order as the rates 0.6, 0.2 and 0.2 that Section gives each
        // spawner.
        var goodies = new[] { Goodie<CollectibleCamera>("Camera"), Goodie<CollectibleYuuro>("Yuuro"), Goodie<CollectibleViewbot>("Viewbot") };
        game.LevelSections = new[] { Section("LevelSectionA", goodies, false), Section("LevelSectionB", goodies, true) };
        FillAll();
    }

    /// <summary>
    /// With no parent the object stays at the scene root, which is where the prefab templates are
    /// made.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Queuing the script here is what lets FillAll later give its unset fields blank objects.
    /// </summary>
    static T Add<T>(GameObject go) where T : MonoBehaviour
    {
        var script = go.AddComponent<T>();
        scripts.Add(script);
        return script;
    }

    static Text Label(GameObject parent, string name, string text)
    {
        var label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The caption is a child object named "Label" with its own Text. Callers get the GameObject
    /// back, not the Button component.
    /// </summary>
    static GameObject Button(GameObject parent, string name, string label)
    {
        var button = Obj(name, parent, typeof(Button));
        Label(button, "Label", label);
        return button;
    }

    // A panel of the UI root; Escape leads back from it to the first, the main menu.
    static GameObject Panel(GameObject root, UIManager ui, string name, string title)
    {
        var panel = Obj(name, root);
        Label(panel, "Title", title);
        // Only these two names are excluded, so every other panel gets a NavigateBack.
        if (name != "MainMenuPanel" && name != "InGamePanel")
        {
            var back = Add<NavigateBack>(panel);
            back.OnBack = new UnityEvent();
            // The lambda captures root and ui and only looks up the main menu when the event
            // fires. By then MainScene has already made that panel.
            back.OnBack.AddListener(() => ui.SwitchToPanel(root.transform.FindChild("MainMenuPanel").gameObject));
        }
        return panel;
    }

    static GameObject Overlay(GameObject overlay, string title)
    {
        Label(overlay, "Title", title);
        overlay.SetActive(false);
        return overlay;
    }

    static GameObject Question(GameObject parent, out Text description, out Text costs)
    {
        var question = Obj("UnlockQuestion", parent);
        description = Label(question, "Description", string.Empty);
        costs = Label(question, "Costs", string.Empty);
        Button(question, "YesButton", "Freischalten");
        Button(question, "NoButton", "Abbrechen");
        return question;
    }

    /// <summary>
    /// The template sits at the scene root with a Button and a T script. T is queued for filling
    /// before the template goes to Host.Prefab.
    /// </summary>
    static GameObject Item<T>(string name) where T : MonoBehaviour
    {
        var item = Obj(name, null, typeof(Button));
        Add<T>(item);
        return Host.Prefab(item);
    }

    /// <summary>
    /// The collider is 1.6 high with a 0.8 offset, so 0.8 − 1.6/2 puts its bottom at the
    /// transform's y of −3.31. Gravity is doubled, and the upward force of 12 starts out disabled.
    /// </summary>
    static GameObject Character()
    {
        var character = Obj("BaseCharacter", null, typeof(Rigidbody2D), typeof(ConstantForce2D), typeof(Animator), typeof(SpriteRenderer));
        character.transform.position = new Vector3(0, -3.31f);
        var box = character.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.6f, 1.6f);
        box.offset = new Vector2(0, 0.8f);
        character.GetComponent<Rigidbody2D>().gravityScale = 2;
        character.GetComponent<ConstantForce2D>().force = new Vector2(0, 12);
        character.GetComponent<ConstantForce2D>().enabled = false;
        // global:: is needed because the method name Character hides the Character script type
        // inside this class.
        Add<global::Character>(character).MiniCam = Host.Prefab(Obj("MiniCam", null, typeof(Rigidbody2D), typeof(SpriteRenderer)));
        return Host.Prefab(character);
    }

    // Laid out by LevelSectionGenerator in edit mode, its floor on the Ground layer; goodies and an enemy, in B an obstacle.
    static GameObject Section(string name, GameObject[] goodies, bool withObstacle)
    {
        var section = Obj(name);
        section.tag = "LevelSection";
        // This expects the LevelSectionGenerator run to have created the "FloorsAndCeilings" and
        // "Objects" children that the lines below look up.
        Add<LevelSectionGenerator>(section).Length = 8;
        Host.RunInEditMode(section);
        // Only tiles whose names start with "Floor" move to the Ground layer; the ceiling tiles
        // keep theirs.
        foreach (Transform tile in section.transform.FindChild("FloorsAndCeilings"))
            if (tile.name.StartsWith("Floor"))
                tile.gameObject.layer = LayerMask.NameToLayer("Ground");

        var objects = section.transform.FindChild("Objects").gameObject;
        // Each section gets three spawners at x = 2, 5 and 12, all at y = −2.4. Each spawner gets
        // the same three goodies and no spawn points.
        foreach (var x in new[] { 2f, 5f, 12f })
        {
            var spawner = Add<SpawnGoodie>(Obj("GoodieSpawner", objects));
            spawner.transform.position = new Vector3(x, -2.4f);
            spawner.SpawnPoints = new Transform[0];
            spawner.PossibleItems = goodies;
            spawner.PossibleSpawnRates = new[] { 0.6f, 0.2f, 0.2f };
        }

        // Section B gets a scripted Gemann, 0.6 by 1.2. Section A gets a plain Spinne, 0.8 by
        // 0.03.
        var enemy = withObstacle ? Add<Gemann>(Obj("Gemann", objects)).gameObject : Obj("Spinne", objects);
        enemy.tag = "Enemy";
        var size = withObstacle ? new Vector2(0.6f, 1.2f) : new Vector2(0.8f, 0.03f);
        enemy.AddComponent<BoxCollider2D>().size = size;
        // Half the height is added so the collider's bottom sits at −3.32. For the Gemann that
        // puts the centre at −3.32 + 0.6 = −2.72.
        enemy.transform.position = new Vector3(8, -3.32f + size.y / 2);

        if (withObstacle)
        {
            // The obstacle is bottom-anchored at x = 16 and gets one block per room type: Regal,
            // Waschmaschine and Sofa.
            var obstacle = Add<Obstacle>(Obj("Obstacle", objects));
            obstacle.transform.position = new Vector3(16, -3.32f);
            obstacle.Vertical = Obstacle.VerticalAnchor.Bottom;
            obstacle.PossibleTeenageTypes = new[] { Block("Regal") };
            obstacle.PossibleBathTypes = new[] { Block("Waschmaschine") };
            obstacle.PossibleLivingTypes = new[] { Block("Sofa") };
        }
        return Host.Prefab(section);
    }

    static GameObject Goodie<T>(string name) where T : MonoBehaviour
    {
        var goodie = Obj(name, null, typeof(SpriteRenderer));
        var box = goodie.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.5f, 0.5f);
        // The 0.5 by 0.5 box is a trigger, so the runner overlaps goodies instead of colliding
        // with them.
        box.isTrigger = true;
        Add<T>(goodie);
        return Host.Prefab(goodie);
    }

    static GameObject Block(string name)
    {
        var block = Obj(name, null, typeof(SpriteRenderer));
        // Blocks are put on the Obstacles layer, each with a 1 by 1.5 collider.
        block.layer = LayerMask.NameToLayer("Obstacles");
        block.AddComponent<BoxCollider2D>().size = new Vector2(1, 1.5f);
        return Host.Prefab(block);
    }

    static void FillAll()
    {
        // An index loop is used because Fill can make new MonoBehaviours through Blank and append
        // them to the list. Those get filled in the same pass before the list is cleared.
        for (int i = 0; i < scripts.Count; i++)
            Fill(scripts[i]);
        scripts.Clear();
    }

    // A script's unset inspector fields get blank child objects of the field's type, as a scene would hold them.
    static void Fill(MonoBehaviour script)
    {
        // Only public instance fields count. A field is skipped if it is already set or its type
        // (or array element type) is not a UnityEngine.Object. For example, an unset AudioSource[]
        // AudioHit gets a one-element array holding a child "AudioHit" with an AudioSource.
        foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            if (field.GetValue(script) != null || !typeof(UnityEngine.Object).IsAssignableFrom(type))
                continue;
            var blank = Blank(script.gameObject, field.Name, type);
            if (field.FieldType.IsArray)
            {
                var array = Array.CreateInstance(type, 1);
                array.SetValue(blank, 0);
                field.SetValue(script, array);
            }
            else
                field.SetValue(script, blank);
        }
    }

    /// <summary>
    /// A Sprite is not a component, so it is made directly with no child. A GameObject or Transform
    /// field gets the bare child or its transform. Any other type is added as a component, and a
    /// new script is queued so FillAll fills its fields too.
    /// </summary>
    static UnityEngine.Object Blank(GameObject owner, string name, Type type)
    {
        if (type == typeof(Sprite))
            return new Sprite { name = name };
        var child = Obj(name, owner);
        if (type == typeof(GameObject))
            return child;
        if (type == typeof(Transform))
            return child.transform;
        var component = child.AddComponent(type);
        if (component is MonoBehaviour script)
            scripts.Add(script);
        return component;
    }
}
