/*
 * Raises the maximum jump hold time by 30 percent, so 0.27 s becomes 0.351 s.
 */
namespace Assets.Scripts.Client.Powerups {
    public class YuuPowerupAirjordans : YuuPowerup {
        public override void ManipulateJumpTime(ref float jumpTime) {
            jumpTime *= 1.3f;
        }
    }
}
