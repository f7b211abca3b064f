using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// Controls the intro video that plays when the game first launches.
    /// </summary>
    public class IntroVideoController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake from a VideoPlayer that must be on the same GameObject.
        /// </summary>
        private VideoPlayer _player; // the video player

        /// <summary>
        /// At scene start, registers the 'EndReached' method to the 'loopPointReached' event,
        /// as well as the 'PrepareCompleted' method to the 'prepareCompleted' event.
        /// </summary>
        void Awake()
        {
            // Both handlers are attached here in Awake, so they are in place before preparation
            // completes or the video ends.
            _player = this.GetComponent<VideoPlayer>();
            _player.loopPointReached += EndReached;
            _player.prepareCompleted += PrepareCompleted;

            GenericManager<TransitionManager>.Instance.OrderTransition(0f, 1f);
        }

        /// <summary>
        /// When the video end is reached, the game gets loaded.
        /// </summary>
        void EndReached(VideoPlayer videoPlayer)
        {
            // The end of the video is what moves on, and LoadScene must be in the build's scene
            // list to load by name.
            SceneManager.LoadScene("LoadScene");
        }

        /// <summary>
        /// When the video is finished prepared and is ready to play, this method is called.
        /// </summary>
        void PrepareCompleted(VideoPlayer videoPlayer)
        {
            GenericManager<TransitionManager>.Instance.OrderTransition(0f, 0f);
            // Playback starts only after preparation completes, right after the second transition
            // call.
            _player.Play();
        }
    }
}
