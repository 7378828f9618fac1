/*
 * Each viewbot pickup also collects a camera and plays the camera sound.
 */
namespace Assets.Scripts.Client.Powerups {
    public class YuuPowerupRecycling : YuuPowerup {
        public override void ViewbotCollected() {
            Game.Instance.AudioCollectCam.Play();
            Game.Instance.CurrentCharacter.CollectCamera();
        }
    }
}
