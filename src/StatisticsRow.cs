/*
 * Fills one statistics row with three values for a single statistic chosen by the Statistic
 * string: the last game, the highscore game and the all-time total. The per-game values come from
 * Game.Instance, and the totals come from PlayerPrefs. The row is refreshed every time it is
 * enabled. Runtime is shown as hours:minutes:seconds, and every other statistic uses the Format
 * string from the inspector.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsRow : MonoBehaviour
{
    public Text LastTextComponent;
    public Text HighestTextComponent;
    public Text TotalTextComponent;
    public string Statistic;
    public string Format;

    void OnEnable()
    {
        // With no Game instance yet, the texts keep whatever they showed before.
        if (Game.Instance == null) { return; }

        double last = 0;
        double highest = 0;
        double total = 0;

        // A missing last or highscore game is replaced by a fresh YuuGame, so its fields supply
        // the per-game values instead of causing a null dereference.
        var currentGame = Game.Instance.LastGame ?? new Assets.Scripts.Client.YuuGame();
        var highestGame = Game.Instance.HighscoresGames ?? new Assets.Scripts.Client.YuuGame();

        // An unknown Statistic matches no case, so all three values stay 0 and are still written
        // to the texts.
        switch (Statistic)
        {
            case "Views":
                last = currentGame.GatheredViews;
                highest = highestGame.GatheredViews;
                // The views total is stored as a string and parsed as a double; a stored value
                // that is not a number makes double.Parse throw and stops the refresh.
                total = double.Parse(PlayerPrefs.GetString("GameStats_GetViews", "0"));
                break;
            case "Cameras":
                last = currentGame.CollectedCameras;
                highest = highestGame.CollectedCameras;
                total = PlayerPrefs.GetInt("GameStats_CollectCamera", 0);
                break;
            case "Yuuros":
                last = currentGame.CollectedYuuros;
                highest = highestGame.CollectedYuuros;
                total = PlayerPrefs.GetInt("GameStats_CollectYuuro", 0);
                break;
            case "Enemies":
                last = currentGame.BeatenEnemies;
                highest = highestGame.BeatenEnemies;
                total = PlayerPrefs.GetInt("GameStats_KillEnemy",  0);
                break;
            case "Jumps":
                last = currentGame.JumpsMade;
                highest = highestGame.JumpsMade;
                total = PlayerPrefs.GetInt("GameStats_Jump", 0);
                break;
            case "Runtime":
                last = currentGame.RunTime;
                highest = highestGame.RunTime;
                total = double.Parse(PlayerPrefs.GetString("GameStats_RunTime", "0"));
                break;
        }

        if (Statistic == "Runtime")
        {
            LastTextComponent.text = ToTime(last);
            HighestTextComponent.text = ToTime(highest);
            TotalTextComponent.text = ToTime(total);
        }
        else
        {
            LastTextComponent.text = last.ToString(Format);
            HighestTextComponent.text = highest.ToString(Format);
            TotalTextComponent.text = total.ToString(Format);
        }
    }

    /// <summary>
    /// Splits a number of seconds into whole hours, minutes and seconds. For example, 3725 gives 1
    /// hour, 62 % 60 = 2 minutes and 5 seconds, which prints as "1:02:05".
    /// </summary>
    private string ToTime(double time)
    {
        int hours = (int)(time / 3600);
        int minutes = (int)(time / 60) % 60;
        int seconds = (int)(time % 60);

        // Hours get thousands grouping and no padding, while minutes and seconds are padded to two
        // digits.
        return string.Format("{0:#,0}:{1:00}:{2:00}", hours, minutes, seconds);
    }
}
