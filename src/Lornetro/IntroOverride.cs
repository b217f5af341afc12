using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Lornetro
{
    public class IntroOverride : MonoBehaviour
    {
        // for custom intro cameras, such as Raiden
        public GameObject introCamera;

        public IEnumerator Execute(BattlePlaybackHandler battleHandler, VisualPlayerAgent visualBossAgent)
        {
            if (introCamera != null)
            {
                CameraManager.Instance.AddCustomCams(new List<GameObject> { introCamera });
            }

            visualBossAgent.characterAnimator.animator.SetTrigger("Intro");

            // switch to Intro / first camera cut
            CameraManager.Instance.SetActiveCamera(CameraTypes.Custom01, CameraTypes.Main, visualBossAgent);

            // wait for the camera intro cut
            yield return new WaitForSeconds(1.0f);

            if (battleHandler != null)
            {
                battleHandler.ShowWaveInfo();
            }

            // hold shot for up till SE is done
            yield return new WaitForSeconds(4.2f);

            // set back to default shot
            CameraManager.Instance.SetActiveCamera(CameraTypes.Main, CameraTypes.Main);
            CameraManager.Instance.offsetOverride = false;

            // important - there could have been a wave value set previously that didn't get reset
            CameraManager.Instance.ApplyMainCameraCustomOffsets();

            yield return new WaitForSeconds(0.2f);
            CameraManager.Instance.RemoveCustomCams();
        }
    }
}
