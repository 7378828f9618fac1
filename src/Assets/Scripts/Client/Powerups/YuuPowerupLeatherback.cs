/*
 * Halves the cameras lost using integer division, so 5 becomes 2 and 1 becomes 0.
 */
namespace Assets.Scripts.Client.Powerups {
    public class YuuPowerupLeatherback : YuuPowerup {
        public override void ManipulateCamerasLost(ref int camerasLost) {
            camerasLost /= 2;
        }
    }
}
