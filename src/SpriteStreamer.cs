/*
 * Spawns batches of sprites that fly from an origin to a destination and destroy themselves on
 * arrival. Awake gives each configured StreamType the panel's layer, transform and depth. Create
 * picks types by name and asks each for lCount sprites. CreateSprite builds each one inactive,
 * with a random sprite name, a jittered start point and a TweenPosition. A coroutine switches each
 * sprite on one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteStreamer : SingletonMonoBehaviour<SpriteStreamer>
{
	[Serializable]
	public class StreamType
	{
		public string name;

		public string[] Sprites;

		public AnimationCurve Curve;

		[Tooltip("Speed defined as 'units per second' within the UI space.")]
		public float Speed;

		public float DelaySpacing;

		public float OriginOffsetRange;

		public Vector2 Size;

		[HideInInspector]
		public Transform ParentTransform;

		[HideInInspector]
		public LayerMask Layer;

		[HideInInspector]
		public int BaseDepth;

		public UISprite CreateSprite(int lIndex, Vector3 lOrigin, Vector3 lDestination, Action lDestinationCallback)
		{
			string text = Sprites[UnityEngine.Random.Range(0, Sprites.Length)];
			GameObject gameObject = new GameObject(text);
			gameObject.SetActive(value: false);
			gameObject.layer = (int)Layer;
			Generic.ObjectAttach(gameObject.transform, ParentTransform);
			UISprite uISprite = gameObject.AddComponent<UISprite>();
			// Depth rises with the index, so later sprites in a batch draw above earlier ones.
			uISprite.depth = BaseDepth + lIndex;
			uISprite.width = (int)Size.x;
			uISprite.height = (int)Size.y;
			SingletonMonoBehaviour<UI>.Instance.SetSprite(uISprite, text);
			// Placed far away so the sprite is out of view until its tween samples the start
			// point.
			uISprite.transform.localPosition = Vector3.one * 5000f;
			// Picks a random whole-degree direction in the screen plane and pushes the origin
			// along it by up to OriginOffsetRange.
			Vector3 vector = Quaternion.AngleAxis((float)UnityEngine.Random.Range(0, 360), Vector3.forward) * Vector3.up;
			lOrigin += vector.normalized * UnityEngine.Random.Range(0f, OriginOffsetRange);
			TweenPosition lTween = uISprite.gameObject.AddComponent<TweenPosition>();
			lTween.from = lOrigin;
			lTween.to = lDestination;
			// Duration comes from distance over Speed, so 300 units at a Speed of 600 take 0.5 s.
			lTween.duration = Vector3.Distance(lOrigin, lDestination) / Speed;
			// Starts are staggered, so with DelaySpacing 0.1 the sprite at index 3 waits 0.3 s.
			lTween.delay = DelaySpacing * (float)lIndex;
			lTween.ignoreTimeScale = true;
			lTween.animationCurve = Curve;
			lTween.onFinished = new List<EventDelegate>
			{
				new EventDelegate(delegate
				{
					if (lDestinationCallback != null)
					{
						lDestinationCallback();
					}
					UnityEngine.Object.Destroy(lTween.gameObject);
				})
			};
			return uISprite;
		}
	}

	[SerializeField]
	private StreamType[] m_StreamTypes;

	private UIPanel m_Panel;

	public override void Awake()
	{
		base.Awake();
		m_Panel = GetComponent<UIPanel>();
		for (int i = 0; i < m_StreamTypes.Length; i++)
		{
			m_StreamTypes[i].Layer = base.gameObject.layer;
			m_StreamTypes[i].ParentTransform = base.transform;
			m_StreamTypes[i].BaseDepth = m_Panel.depth;
		}
	}

	public void Create(string lType, Vector3 lOrigin, Vector3 lDestination, int lCount, Action lDestinationCallback)
	{
		for (int i = 0; i < m_StreamTypes.Length; i++)
		{
			// Every type whose name matches spawns its own batch, not just the first match.
			if (!m_StreamTypes[i].name.Equals(lType))
			{
				continue;
			}
			for (int j = 0; j < lCount; j++)
			{
				UISprite uISprite = m_StreamTypes[i].CreateSprite(j, lOrigin, lDestination, lDestinationCallback);
				StartCoroutine(_StartNextFrame(uISprite.gameObject));
			}
		}
	}

	private IEnumerator _StartNextFrame(GameObject lSpriteObject)
	{
		yield return null;
		lSpriteObject.SetActive(value: true);
	}
}
