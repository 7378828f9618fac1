/*
 * Kinds of server request, each tagged with a RequestUrl path such as Login as "login" or PushGame
 * as "pushgame". UnlockItem and ItemUnlock both carry the same path, "unlock", and Game sends
 * Login and Verify.
 */
namespace Assets.Scripts.Client.Network {
    public enum RequestType {
        [RequestUrl(Url = "login")]
        Login,
        [RequestUrl(Url = "verify")]
        Verify,
        [RequestUrl(Url = "pushgame")]
        PushGame,
        [RequestUrl(Url = "gameactions")]
        GameActions,
        [RequestUrl(Url = "unlock")]
        UnlockItem,
        [RequestUrl(Url = "unlock")]
        ItemUnlock,
        [RequestUrl(Url = "follow")]
        Follow,
        [RequestUrl(Url = "saveme")]
        SaveMe,
        [RequestUrl(Url = "tweet")]
        TweetThis,
        [RequestUrl(Url = "redtweet")]
        Redtweet,
        [RequestUrl(Url = "consumead")]
        ConsumeAd,
        [RequestUrl(Url = "availability")]
        Availability,
        [RequestUrl(Url = "achievementupdate")]
        AchievementUpdate,
        [RequestUrl(Url = "highscores")]
        Highscores
    }
}
