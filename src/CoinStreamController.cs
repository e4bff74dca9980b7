/*
 * Coin streams are queued by StartCoinStream and then driven entirely from Update. Each frame,
 * every stream's spawn timer is counted down and coins are spawned from the pool, and a stream is
 * dropped once its count is used up. Each live coin first flies straight out for kOutwardTime
 * seconds, then moves towards a point just above the runner's collision front. A coin's pool token
 * is returned when the coin is deactivated, outlives its life time, or ReturnAllCoinStreams is
 * called.
 */
using System.Collections.Generic;
using ResourceMan;
using UnityEngine;

/// <summary>
/// Throws streams of pooled coins out of a point; each coin flies out and then homes in on the runner
/// (faster the longer it flies) until it is collected or its life runs out.
/// </summary>
public class CoinStreamController : MonoBehaviour
{
	/// <summary>
	/// Homing speed added per second of age. For example, speed 5, runner velocity 10 and age 0.5
	/// give 5 + 10 + 10 = 25 units per second.
	/// </summary>
	private const float kHomingAcceleration = 20.0f;
	/// <summary>
	/// Seconds of straight outward flight before homing starts.
	/// </summary>
	private const float kOutwardTime = 0.3f;

	private class Stream
	{
		public PooledAssetProvider pools;
		public Context themeContext;
		public string coinAssetPath;
		public Transform source;
		public Vector3 offset;
		public float radius;
		public float velocity;
		public int remaining;
		public float interval;
		/// <summary>
		/// Starts at 0, so the first coin spawns on the first Update after the stream is added.
		/// </summary>
		public float nextSpawn;
		public float lifeTime;
	}

	private class Coin
	{
		public AssetToken token;
		public Vector3 outward;
		public float speed;
		public float age;
		public float lifeTime;
	}

	private List<Stream> m_Streams = new List<Stream>();
	private List<Coin> m_Coins = new List<Coin>();

	/// <summary>
	/// A life time of 0 or less keeps the coins until they are collected.
	/// </summary>
	public void StartCoinStream(PooledAssetProvider pPools, Context pThemeContext, Vector3 pOffset, Transform pSource, float pSpawnRadius, float pSpawnVelocity, string pCoinAssetPath, int pCoinCount, float pInterval, float pLifeTime)
	{
		Stream lStream = new Stream();
		lStream.pools = pPools;
		lStream.themeContext = pThemeContext;
		lStream.coinAssetPath = pCoinAssetPath;
		lStream.source = pSource;
		lStream.offset = pOffset;
		lStream.radius = pSpawnRadius;
		lStream.velocity = pSpawnVelocity;
		lStream.remaining = pCoinCount;
		lStream.interval = pInterval;
		lStream.lifeTime = pLifeTime;
		m_Streams.Add(lStream);
	}

	public void ReturnAllCoinStreams()
	{
		m_Streams.Clear();
		for (int i = 0; i < m_Coins.Count; ++i)
		{
			m_Coins[i].token.Return();
		}
		m_Coins.Clear();
	}

	private void Update()
	{
		// Iterates backwards so that RemoveAt does not skip an entry.
		for (int i = m_Streams.Count - 1; i >= 0; --i)
		{
			Stream lStream = m_Streams[i];
			lStream.nextSpawn -= Time.deltaTime;
			// Several coins can spawn in one frame. With interval 0.05 and a frame of 0.1, the
			// timer goes -0.1, -0.05, 0 and then 0.05, so three coins spawn. An interval of 0 or
			// less spawns every remaining coin at once.
			while (lStream.remaining > 0 && lStream.nextSpawn <= 0.0f)
			{
				Spawn(lStream);
				// Counted even when Spawn gets no asset from the pool.
				lStream.remaining--;
				lStream.nextSpawn += lStream.interval;
			}
			if (lStream.remaining <= 0)
			{
				m_Streams.RemoveAt(i);
			}
		}

		MiderelController lRunner = SingletonMonoBehaviour<MiderelController>.Instance;
		// Computed once per frame and shared by every homing coin.
		Vector3 lTarget = lRunner.GetMiderelCollisionFront() + Vector3.up * SingletonMonoBehaviour<PickupManager>.Instance.m_PickupYOffset;
		for (int i = m_Coins.Count - 1; i >= 0; --i)
		{
			Coin lCoin = m_Coins[i];
			lCoin.age += Time.deltaTime;
			// A collected coin is disabled by the pickup manager.
			if (!lCoin.token.assetGameObject.activeSelf || (lCoin.lifeTime > 0.0f && lCoin.age > lCoin.lifeTime))
			{
				lCoin.token.Return();
				m_Coins.RemoveAt(i);
				continue;
			}
			Transform lTransform = lCoin.token.assetTransform;
			if (lCoin.age < kOutwardTime)
			{
				lTransform.position += lCoin.outward * Time.deltaTime;
			}
			else
			{
				float lSpeed = lCoin.speed + lRunner.CurrentVelocity + kHomingAcceleration * lCoin.age;
				lTransform.position = Vector3.MoveTowards(lTransform.position, lTarget, lSpeed * Time.deltaTime);
			}
		}
	}

	private void Spawn(Stream pStream)
	{
		AssetToken lToken;
		if (!pStream.pools.TakeAsset(pStream.coinAssetPath, pStream.themeContext, out lToken))
		{
			return;
		}
		// The y component is never negative, so coins start out level or upwards.
		Vector3 lDirection = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized;
		lToken.assetTransform.parent = transform;
		lToken.assetTransform.position = pStream.source.position + pStream.offset + lDirection * pStream.radius;
		lToken.assetGameObject.SetActive(true);

		Coin lCoin = new Coin();
		lCoin.token = lToken;
		lCoin.outward = lDirection * pStream.velocity;
		lCoin.speed = pStream.velocity;
		lCoin.lifeTime = pStream.lifeTime;
		m_Coins.Add(lCoin);
	}
}
