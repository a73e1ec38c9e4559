// Stand-in for Cinemachine's CinemachineCamera (Unity.Cinemachine): only its priority. The live
// camera is the active one with the highest priority, as the Cinemachine brain picks it.
using UnityEngine;

namespace Unity.Cinemachine
{
    public class CinemachineCamera : MonoBehaviour
    {
        public int Priority;

        /// <summary>Stand-in only: what the brain would show; the first one found wins a tie.</summary>
        public static CinemachineCamera Live
        {
            get
            {
                CinemachineCamera live = null;
                foreach (GameObject gameObject in EngineLoop.Objects)
                {
                    var camera = gameObject.GetComponent<CinemachineCamera>();
                    if (camera != null && camera.isActiveAndEnabled && !gameObject.IsGone && (live is null || camera.Priority > live.Priority))
                    {
                        live = camera;
                    }
                }
                return live;
            }
        }
    }
}
