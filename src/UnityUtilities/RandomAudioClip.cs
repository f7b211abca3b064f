using UnityEngine;

namespace UnityUtilities
{
    /// <summary>
    /// A pooled sound: when its object is activated (handed out by an <c>AudioPool</c>) it plays one of its
    /// clips picked at random, and when the clip has played through it deactivates itself, which returns it
    /// to the pool. <see cref="UnloadClips"/> asks it to also release the played clip once it is done.
    /// </summary>
    public class RandomAudioClip : MonoBehaviour
    {
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip[] _clips;

        private float _remainingTime;
        private bool _playing;
        private bool _unloadWhenDone;

        private void Awake()
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
        }

        private void OnEnable()
        {
            _unloadWhenDone = false;
            Play();
        }

        private void Play()
        {
            AudioClip clip = null;
            if (_clips != null && _clips.Length > 0)
            {
                clip = _clips[Random.Range(0, _clips.Length)];
            }

            if (_audioSource != null)
            {
                if (clip != null)
                {
                    _audioSource.clip = clip;
                }

                if (_audioSource.clip != null)
                {
                    _audioSource.Play();
                }
            }

            AudioClip playing = _audioSource != null ? _audioSource.clip : clip;
            _remainingTime = playing != null ? playing.length : 0f;
            _playing = true;
        }

        private void Update()
        {
            if (!_playing)
            {
                return;
            }

            _remainingTime -= Time.unscaledDeltaTime;
            if (_remainingTime <= 0f)
            {
                Finish();
            }
        }

        private void Finish()
        {
            _playing = false;

            if (_unloadWhenDone)
            {
                ReleaseClip();
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Releases the clip after it has played (at once when nothing is playing).
        /// </summary>
        public void UnloadClips()
        {
            if (_playing && gameObject.activeInHierarchy)
            {
                _unloadWhenDone = true;
                return;
            }

            ReleaseClip();
        }

        private void ReleaseClip()
        {
            _unloadWhenDone = false;

            if (_audioSource != null && _clips != null && _clips.Length > 0)
            {
                _audioSource.Stop();
                _audioSource.clip = null;
            }
        }
    }
}
