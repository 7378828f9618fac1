/*
 * Checks the start and panel switching: a second start in the same folder shows the loading text
 * before the main menu, and each panel switched to is shown alone, with Escape leading back to the
 * main menu.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartShowsTheMainMenuAfterTheLoadingScreen()
    {
        Play.Start();
        // Play.Start already ran its 4.1 seconds; this second start still shows the loading text
        // after 1 second and the main menu after 4.1 in total.
        Program.Start(Play.Data);
        Host.Run(1);
        Assert.Contains("LoadingText: Lade Spiel...", Play.Do("show"));
        Host.Run(3.1f);
        var screen = Play.Do("show");
        Assert.Contains("[MainMenuPanel]", screen);
        Assert.DoesNotContain("Lade", screen);
    }

    [Fact]
    public void APanelSwitchedToIsTheOnlyOneShownAndEscapeLeadsBack()
    {
        Play.Start();
        var credits = Play.Do("click UI SwitchToPanel CreditsPanel", "show");
        Assert.Contains("[CreditsPanel]", credits);
        Assert.DoesNotContain("[MainMenuPanel]", credits);
        Assert.DoesNotContain("[TwitterButton]", credits);
        Assert.Contains("URL geöffnet: https://example.org/", Play.Printed("click CreditsPanel OpenURL https://example.org/"));

        var shop = Play.Do("click UI SwitchToPanel ShopPanel", "show");
        Assert.Contains("[TwitterButton]", shop);
        Assert.DoesNotContain("[CreditsPanel]", shop);
        Assert.DoesNotContain("[YuurosOverlay]", Play.Do("click UI SwitchToPanel InGamePanel", "show"));

        Play.Do("click UI SwitchToPanel SettingsPanel", "key Escape");
        Assert.StartsWith("[MainMenuPanel]", Play.Do("show").TrimStart());
    }
}
