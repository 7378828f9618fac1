/*
 * Adds five cameras at the start of every level.
 */
namespace Assets.Scripts.Client.Powerups {
    public class YuuPowerupInstantCamera : YuuPowerup {
        private const int CameraBoost = 5;

        public override void LevelStarted() {
            Game.Instance.CollectedCameras += CameraBoost;
        }
    }
}
