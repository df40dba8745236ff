/*
 * Spawns zombies during a 15-second attack window. It also keeps a live-zombie count that toggles
 * the gatling effect. StartAttack opens the window. Update advances the timer and hands the flag
 * to ZombiesSpawnControl, which starts or cancels a repeating Spawn call. Spawn places pooled
 * zombies under random spawn points. Each ZombieAttack it sets up links back here and decrements
 * the count when it dies.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SLua;

[CustomLuaClass]
public class ZombieSpawn : MonoBehaviour
{
	public int[] zombieIds;
	public int currentZombiesCount;
	/// <summary>
	/// 加特林的生成的特效
	/// </summary>
	public GameObject gatlingFx;
	List<Transform> spawnPosList = new List<Transform>();
	/// <summary>
	/// 判断是否生成一次僵尸
	/// </summary>
    bool isInvokeSpawn = true;

	/// <summary>
	/// 攻击的时间
	/// </summary>
	readonly float attackTime = 15f;
	/// <summary>
	/// 是否正在生成僵尸
	/// </summary>
	private bool isSpawningZombie;
	/// <summary>
	/// 生成僵尸的位置
	/// </summary>
	private GameObject spawnPostion;
	/// <summary>
	/// 已经生成僵尸的时间
	/// </summary>
	float nowAttackTime;
	/// <summary>
	/// 控制显示加特林攻击的特效
	/// </summary>
	bool gatlingFxHidden;
	private ZombieAttack zombieAttack;
	#region 是否正在生成僵尸
	/// <summary>
	/// 是否正在生成僵尸
	/// </summary>
	public bool IsSpawningZombie
	{
		get { return isSpawningZombie; }
		set { isSpawningZombie = value; }
	}
	#endregion
	private static ZombieSpawn m_instance;
	/// <summary>
	/// Looks up the first ZombieSpawn in the scene on first use and caches it.
	/// </summary>
	public static ZombieSpawn GetInstance()
	{
		if (m_instance == null)
		{
			m_instance = FindObjectOfType<ZombieSpawn>();
		}
		return m_instance;
	}
    void Start()
    {
		// Spawn points are the children of this object's first child. With no such points, Spawn
		// never creates anything.
		if (transform.childCount > 0)
		{
			spawnPostion = transform.GetChild(0).gameObject; 
		}
		if (spawnPostion && spawnPostion.transform.childCount > 0)
		{
			for (int i = 0; i < spawnPostion.transform.childCount; i ++ )
			{
				spawnPosList.Add(spawnPostion.transform.GetChild(i));
			}
		}
    }

    void Update()
	{
		//生成僵尸的时间
		if (IsSpawningZombie && nowAttackTime <= attackTime)
		{
			nowAttackTime += Time.deltaTime;
		}
		else
		{
			IsSpawningZombie = false;
		}
		ZombiesSpawnControl(IsSpawningZombie);
    }
	#region 开始攻击
	/// <summary>
	/// 开始攻击
	/// </summary>
	public void StartAttack()
	{
		IsSpawningZombie = true;
		nowAttackTime = 0;
	}
	#endregion

	#region 僵尸生成控制
	/// <summary>
	/// 僵尸生成控制
	/// </summary>
	/// <param name="spawnZombie"></param>
	public void ZombiesSpawnControl(bool spawnZombie)
	{
		if (spawnZombie)
		{
			if (isInvokeSpawn)
			{
				// The isInvokeSpawn guard makes sure InvokeRepeating is scheduled only once per
				// window. Spawn first fires after 0.5 s, then every 1.2 s.
				InvokeRepeating("Spawn", 0.5f, 1.2f);
				isInvokeSpawn = false;
			}
		}
		else
		{
			if (!isInvokeSpawn)
			{
				CancelInvoke("Spawn");
				isInvokeSpawn = true;
			}
		}
		// SetActive runs only when gatlingFxHidden changes. It
		// starts false, so the first frame with no zombies turns the effect off. gatlingFx must be
		// assigned.
		if (currentZombiesCount > 0)
		{
			if (gatlingFxHidden)
			{
				gatlingFx.SetActive(true);
				gatlingFxHidden = false;
			}
		}
		else
		{
			if (!gatlingFxHidden)
			{
				gatlingFx.SetActive(false);
				gatlingFxHidden = true;
			}
		}
	}

	#endregion
	private void Spawn()
	{
		if (spawnPosList.Count > 0)
		{
			int randompos = UnityEngine.Random.Range(0, spawnPosList.Count);
			// Each point holds at most five children. When the chosen point is full, that tick
			// spawns nothing.
			if (spawnPosList[randompos].transform.childCount < 5)
			{
				if (zombieIds.Length > 0)
				{
					int randomId = zombieIds[UnityEngine.Random.Range(0, zombieIds.Length)];
					GameObject zombie = ResourcePoolManager.GetInstance().SpawnResourceSynchronous(randomId);
					zombie.transform.parent = spawnPosList[randompos].transform;
					zombie.transform.localPosition = Vector3.zero;
					// Uses a fixed world yaw of -50 degrees, whatever the point's own rotation is.
					zombie.transform.eulerAngles = new Vector3(0, -50, 0);
					zombieAttack = zombie.GetComponent<ZombieAttack>();
					if (zombieAttack)
					{
						zombieAttack.ZombieSpawn = this;
						// The int overload excludes the upper bound, so the distance is 11 or 12.
						// The float range on the next line includes both ends.
						float tmpDistance = UnityEngine.Random.Range(11, 13);
						float tmpSpeed = UnityEngine.Random.Range(0.6f, 0.8f);
						zombieAttack.InitZombieMoveValue(tmpDistance, tmpSpeed);
						zombieAttack.Init();
						// The count only goes up when a ZombieAttack exists, which matches that
						// component's decrement on death.
						currentZombiesCount++;
					}
				}
			}
		}

	}

}
