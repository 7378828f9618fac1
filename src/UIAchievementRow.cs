/*
 * Mirrors one YuuAchievement into a row every frame: icon, title, description, a locked overlay
 * and a progress bar with its text. Achievement is assigned by UIAchievements right after the row
 * is instantiated, and the row reads it on every frame.
 */
using System;
using UnityEngine;
using Assets.Scripts.Client;
using UnityEngine.UI;

public class UIAchievementRow : MonoBehaviour
{
    public YuuAchievement Achievement { get; set; }

    public Image IconImage;
    public Text TitleText;
    public Text DescText;
    public GameObject LockedPanel;
    public Transform ProgressT;
    public Text ProgressInfo;

    private void Start()
    {
    }

    private void Update()
    {
        IconImage.sprite = Achievement.TitleImage;
        TitleText.text = Achievement.Name;
        DescText.text = Achievement.Text;

        // The overlay is switched only when its state differs from the unlock flag, so unchanged
        // rows are not toggled each frame.
        if (Achievement.IsUnlocked && LockedPanel.activeInHierarchy)
        {
            LockedPanel.SetActive(false);
        }
        if (!Achievement.IsUnlocked && !LockedPanel.activeInHierarchy)
        {
            LockedPanel.SetActive(true);
        }

        // Only the first condition drives the bar and the text, so an achievement needs at least
        // one condition.
        var condition = Achievement.Conditions[0];


        // An unlocked achievement shows a full bar whatever its condition says; otherwise the bar
        // width is Current divided by Required, for example 3 of 4 gives 0.75.
        ProgressT.localScale = new Vector3(Achievement.IsUnlocked ? 1 :(float)(condition.Current / condition.Required), 1, 1);
        // The condition's own format string receives Current as argument 0 and Required as
        // argument 1.
        ProgressInfo.text = String.Format(condition.Format, condition.Current, condition.Required);
    }
}
