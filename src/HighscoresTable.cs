/*
 * Requests world and friends highscores once each time the table is enabled, caches both sets, and
 * fills up to ten rows plus a row for the player from the selected set. SwitchToWorld and
 * SwitchToFriends flip the selection and redraw from the cache without a new request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client;
using Assets.Scripts.Client.Network;
using UnityEngine;

public class HighscoresTable : MonoBehaviour
{
    public GameObject LoadingIndicator;
    public UIHighscoreRow YouRow;
    public List<UIHighscoreRow> Rows;

    IDictionary[] RowsWorld;
    IDictionary[] RowsFriends;

    IDictionary YouWorld;
    IDictionary YouFriends;
    bool ShowWorldScores = true;

    void Awake()
    {
        // The player's row stays hidden until a response holds a runner for them.
        YouRow.gameObject.SetActive(false);

        for (int i = 0; i < Rows.Count; i++)
        {
            // Top rows get fixed places 1, 2, 3 and so on once; only the player's row takes its
            // place from the response.
            Rows[i].Place = i + 1;
        }
    }

	void OnEnable()
	{
        // Returns before showing the loading indicator when there is no Game instance or user.
        if (Game.Instance == null || Game.Instance.User == null)
        {
            return;
        }

        LoadingIndicator.SetActive(true);

        new ServerRequest(RequestType.Highscores, null, response =>
            {
                LoadingIndicator.SetActive(false);

                YouWorld = response["my_score"] as IDictionary;
                YouFriends = response["my_score_friends"] as IDictionary;

                // Only the first ten entries are kept, matching the ten rows UpdateScores fills.
                RowsWorld = ((response["scores"] as IList).Cast<IDictionary>()).Take(10).ToArray();
                RowsFriends = ((response["scores_friends"] as IList).Cast<IDictionary>()).Take(10).ToArray();

                UpdateScores();
            }, (errorCode, errorMessage) =>
                {
                    LoadingIndicator.SetActive(false);
                });
	}

    void UpdateScores()
    {
        var you = ShowWorldScores ? YouWorld : YouFriends;

        YouRow.gameObject.SetActive(you != null && you["runner"] != null);
        if (you != null && you["runner"] != null)
        {
            int runnerId = int.Parse(you["runner"].ToString());
            YouRow.Icon = Game.Instance.Characters.Find(c => c.Id == runnerId).MiniImage;
            YouRow.Name = Game.Instance.User.DisplayName;
            YouRow.Views = int.Parse(you["points"].ToString());
            YouRow.Place = int.Parse(you["rank"].ToString());
        }

        var rows = ShowWorldScores ? RowsWorld : RowsFriends;

        // Indexes Rows up to 9, so Rows needs at least ten entries; with three entries, rows four
        // to ten are cleared to no icon, no name and zero views.
        for (int i = 0; i < 10; i++)
        {
            IDictionary row = rows != null && rows.Length > i ? rows[i] : null;
            if (row != null && row["runner"] != null)
            {
                int runnerId = int.Parse(row["runner"].ToString());
                Rows[i].Icon = Game.Instance.Characters.Find(c => c.Id == runnerId).MiniImage;
                Rows[i].Name = row["name"].ToString();
                Rows[i].Views = int.Parse(row["points"].ToString());
            }
            else
            {
                Rows[i].Icon = null;
                Rows[i].Name = null;
                Rows[i].Views = 0;
            }
        }
    }

    public void SwitchToWorld()
    {
        ShowWorldScores = true;
        UpdateScores();
    }

    public void SwitchToFriends()
    {
        ShowWorldScores = false;
        UpdateScores();
    }
}
