/*
 * Counts every view reported to ManipulateAnyViews and grants one yuuro for each 10,000,000 of
 * them. The remainder carries over, at most one yuuro is granted per call, and the counter resets
 * when a level starts.
 */
namespace Assets.Scripts.Client.Powerups {
    public class YuuPowerupPlusOneYuuro : YuuPowerup {
        private const double ViewsNeeded = 10000000;

        private double viewCounter = 0;

        public override void LevelStarted() {
            viewCounter = 0;
        }

        public override void ManipulateAnyViews(ref double newViews) {
            viewCounter += newViews;
            if (viewCounter >= ViewsNeeded) {
                viewCounter -= ViewsNeeded;
                Game.Instance.CurrentCharacter.CollectYuuro();
                Game.Instance.AudioCollectYuuro.Play();
            }
        }
    }
}
