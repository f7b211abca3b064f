/*
 * Points this object's Canvas at TransitionManager's main camera as soon as the object wakes.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class FetchCanvasCamera : MonoBehaviour
    {
        void Awake()
        {
            Canvas thisCanvas = GetComponent<Canvas>();
            thisCanvas.worldCamera = GenericManager<TransitionManager>.Instance.MainCamera;
        }
    }
}
