/*
 * Flies a batch of resource icons across the UI from a start rect to an end rect using DOTween.
 * Initialize, run from Start, fills a pool of inactive icon images under this object. Play starts
 * a coroutine that clamps the count. For each icon it takes a free pooled image or spawns one,
 * places it, starts its move and scale tweens, and waits in real time before the next. An icon
 * counts as free while it is inactive, and the move tween's completion callback deactivates it,
 * which hands it back to the pool.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class ResourceAnimator : MonoBehaviour
	{
		/// <summary>
		/// Inspector-editable bundle of a resource type and its start and end rects; the Play
		/// overload that takes it forwards only the two rects.
		/// </summary>
		[System.Serializable]
		public class ResourceAnimatorMap
		{
			public ResourceType resourceType;
			public RectTransform startPoint;
			public RectTransform endPoint;

			public ResourceAnimatorMap(ResourceType resourceType, RectTransform startPoint, RectTransform endPoint)
			{
				this.resourceType = resourceType;
				this.startPoint = startPoint;
				this.endPoint = endPoint;
			}
		}

		[SerializeField]
		private Image _iconPrefab = null;

		[Header("Spawning")]

		[SerializeField]
		private int _preSpawnAmount = 25;
		[SerializeField]
		private bool _allowSpawn = true;
		[SerializeField]
		private bool _randomizePositionInRect = true;

		[Header("Moving")]

		[SerializeField]
		private float _duration = 2f;
		[SerializeField]
		private bool _randomizeDuration = true;
        [SerializeField]
        private float _randomDurationThreshold = 0.1f;

		[SerializeField]
		private EaseMode _easeMode;
		[SerializeField]
		private Ease _ease;
		[SerializeField]
		private AnimationCurve _easeCurve = null;

		[Header("Scaling")]

		[SerializeField]
		private ScalingMode _iconScaling = ScalingMode.PingPong;
		[SerializeField]
		private Ease _iconScaleEase;
		[SerializeField]
		private Vector3 _iconScaleMin = new Vector3(.5f, .5f, .5f);
		[SerializeField]
		private Vector3 _iconScaleMax = new Vector3(1.5f, 1.5f, 1.5f);

		private float _scale;
		/// <summary>
		/// Caps how many icons one Play call launches; GetAnimationObject also compares the pool
		/// size against it.
		/// </summary>
		private int _iconLimit = 15;
		private List<Image> _iconPool = new List<Image>();
        
		private void Start() => Initialize();
		private void Initialize()
		{
			_scale = GenericManager<PopupManager>.Instance.CanvasScale.x;

			if (_preSpawnAmount > 0)
			{
				for(int i = 0; i < _preSpawnAmount; i++)
				{
					_iconPool.Add(SpawnIcon());
				}
			}
		}

		public void Play(int amount, ResourceType resourceType, ResourceAnimatorMap animatorMap)
		{
			Play(amount, resourceType, animatorMap.startPoint, animatorMap.endPoint);
		}

		public void Play(int amount, ResourceType resourceType, RectTransform startPoint, RectTransform endPoint)
		{
			// Non-positive amounts do nothing, which also keeps the clamped count at one or more,
			// so the spawn interval below never divides by zero.
			if (amount <= 0)
			{
				return;
			}

			StartCoroutine(PlayCoroutine(amount, resourceType, startPoint, endPoint));
		}

        private IEnumerator PlayCoroutine(int amount, ResourceType resourceType, RectTransform startPoint, RectTransform endPoint)
        {
			_scale = GenericManager<PopupManager>.Instance.CanvasScale.x;

			ResourceSettings settings = KingdomDataStore.GetResourceSettings(resourceType);
			Rect startPointRect = startPoint.rect;
			amount = Mathf.Clamp(amount, 0, _iconLimit);
			// Spreads the launches over the base duration: 40 requested icons clamp to 15, giving
			// 2 / 15 ≈ 0.133 s between them, while 4 icons give 0.5 s.
			float _spawnFrequency = _duration / amount;

			for (int i = 0; i < amount; i++)
			{
				Vector2 randomOffset = Vector2.zero;
				// Null when nothing is free, spawning is off and the pool has reached the limit;
				// that iteration then skips the wait, so the next attempt follows at once.
				Image icon = GetAnimationObject();

				if (icon != null)
				{
					icon.sprite = settings.ResourceIcon;

					if (_randomizePositionInRect)
					{
						// Rect min and max are relative to the pivot, so the offset lands inside
						// the start rect's area; multiplying by the canvas scale converts it to
						// the units of the world position it is added to.
						randomOffset = new Vector2(
							Random.Range(startPointRect.xMin, startPointRect.xMax),
							Random.Range(startPointRect.yMin, startPointRect.yMax)) * _scale;
					}

					icon.rectTransform.position = startPoint.position + new Vector3(randomOffset.x, randomOffset.y, 0);
					icon.rectTransform.gameObject.SetActive(true);

					// DurationMove
					float duration = _duration;

					if (_randomizeDuration)
					{
						// With the defaults, 2 s ± 0.1 gives a move between 1.9 and 2.1 s; the
						// scale tweens below use the same jittered value.
						duration += Random.Range(-_randomDurationThreshold, _randomDurationThreshold);
					}

					// Curve mode eases with the AnimationCurve, any other mode with the Ease
					// value; both branches deactivate the icon when it arrives.
					if (_easeMode == EaseMode.Curve)
					{
						icon.rectTransform.DOMove(endPoint.position, duration).OnComplete(() => {
							icon.rectTransform.gameObject.SetActive(false);
						}).SetEase(_easeCurve);
					}
					else
					{
						icon.rectTransform.DOMove(endPoint.position, duration).OnComplete(() => {
							icon.rectTransform.gameObject.SetActive(false);
						}).SetEase(_ease);
					}

					// Scaling
					switch (_iconScaling)
					{
						case ScalingMode.None:
							icon.rectTransform.localScale = Vector3.one;
							break;
						case ScalingMode.MaxMin:
							icon.transform.localScale = _iconScaleMax;
							icon.rectTransform.DOScale(_iconScaleMin, duration).SetEase(_iconScaleEase);
							break;
						case ScalingMode.MinMax:
							icon.rectTransform.localScale = _iconScaleMin;
							icon.rectTransform.DOScale(_iconScaleMax, duration).SetEase(_iconScaleEase);
							break;
						case ScalingMode.PingPong:
							icon.rectTransform.localScale = _iconScaleMin;
							// Half the duration up to max scale, then a yoyo back, so the icon is
							// at min scale again just as its move ends.
							icon.rectTransform.DOScale(_iconScaleMax, duration / 2).SetEase(_iconScaleEase).SetLoops(2, LoopType.Yoyo);
							break;
					}

					// The realtime wait ignores Time.timeScale, so the launch spacing does not
					// change with the game's time scale.
					yield return new WaitForSecondsRealtime(_spawnFrequency);
				}
			}
		}

		private Image SpawnIcon()
		{
			Image icon = Instantiate(_iconPrefab, transform);
			icon.gameObject.SetActive(false);

			return icon;
		}

		private Image GetAnimationObject()
		{
			// Returns null only when nothing is free, spawning is off and the pool has reached the
			// limit; if an icon is free, or spawning is off, the first inactive pooled icon is
			// reused; otherwise a new one is instantiated.
			if (!HasFreeObjects() && !_allowSpawn && _iconPool.Count >= _iconLimit)
			{
				Debug.Log("No pool objects available for animator");
				return null;
			}

			else if (HasFreeObjects() || !_allowSpawn)
			{
				return _iconPool.First(x => !x.gameObject.activeInHierarchy);
			}

			return SpawnIcon();
		}

		private bool HasFreeObjects()
		{
			// activeInHierarchy is also false when an ancestor is inactive, so icons under a
			// disabled parent count as free.
			var freeIcons = _iconPool.Count(x => !x.gameObject.activeInHierarchy);

			return freeIcons > 0;
		}
	}
}
