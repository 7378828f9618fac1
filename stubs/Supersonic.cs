// Stand-in for the Supersonic ad network's plug-in: a video is always there, and it is shown and watched to the end.
using System;
using UnityEngine;

public class Supersonic
{
    public static Supersonic Agent { get; } = new Supersonic();

    // Told on the frame after a video: whether it was shown, and whether it was watched.
    public Action<bool, bool> RewardedVideoClosed;

    public bool isRewardedVideoAvailable() => true;

    public void showRewardedVideo()
    {
        Console.WriteLine("Werbevideo läuft");
        Host.NextFrame(() => RewardedVideoClosed?.Invoke(true, true));
    }

    public void showOfferwall()
    {
        Console.WriteLine("Angebotswand geöffnet");
    }
}
