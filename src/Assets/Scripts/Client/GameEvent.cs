using Assets.Scripts.Client.Network;

namespace Assets.Scripts.Client {
    /// <summary>
    /// Gameplay events. Each one carries a lowercase DbSynonym name, such as GetViews as "views" or
    /// KillEnemy as "enemies". Game uses these events for PlayerPrefs keys, run counters and
    /// achievement progress.
    /// </summary>
    public enum GameEvent {
        [DbSynonym(Name = "views")]
        GetViews,
        [DbSynonym(Name = "airtime")]
        AirTime,
        [DbSynonym(Name = "slidetime")]
        SlideTime,
        [DbSynonym(Name = "runtime")]
        RunTime,
        [DbSynonym(Name = "enemies")]
        KillEnemy,
        [DbSynonym(Name = "cameras")]
        CollectCamera,
        [DbSynonym(Name = "yuuros")]
        CollectYuuro,
        [DbSynonym(Name = "jumps")]
        Jump,
        [DbSynonym(Name = "slides")]
        Slide
    }
}
