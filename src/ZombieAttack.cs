/*
 * Drives one pooled zombie. It walks forward along local Z until it has covered moveDistance, then
 * plays "Dead". It spawns a death effect once and decrements its spawner's count. After a 0.8 s
 * hold it fades _DissolveValue from 2 down to 0, then returns itself to the pool. ZombieSpawn
 * calls InitZombieMoveValue and then Init on each reuse.
 */
using UnityEngine;

public class ZombieAttack : MonoBehaviour
{
	/// <summary>
	/// 是否使用的是简易阴影
	/// </summary>
	public GameObject easyShadow;
	public GameObject deadBleed;
	private float curDistance = 0;
	private float moveDistance = 10f;
	private float moveSpeed = 1;
	private float dissolve = 2f;
	private float dissolveTimer = 0f;
	private Material mMaterial;
	private ZombieSpawn zombieSpawn;

	private bool isSpawnDeadFx;
	private bool m_isDestoryed;

	public ZombieSpawn ZombieSpawn
	{
		get
		{
			return zombieSpawn;
		}
		set
		{
			zombieSpawn = value;
		}
	}

	/// <summary>
	/// Searches the children on every access and returns the first MeshAnimator, or null. Update
	/// reads this property up to twice per frame.
	/// </summary>
	private FSG.MeshAnimator.MeshAnimator RoleMeshAnimator
	{
		get
		{
			FSG.MeshAnimator.MeshAnimator tmpMeshAnimator = null;
			FSG.MeshAnimator.MeshAnimator[] meshAnimators = transform.GetComponentsInChildren<FSG.MeshAnimator.MeshAnimator>();
			for (int i = 0; i < meshAnimators.Length; i++)
			{
				tmpMeshAnimator = meshAnimators[i];
				break;
			}
			return tmpMeshAnimator;
		}
	}
	private Renderer RoleRender
	{
		get
		{
			Renderer tmpRender = null;
			Renderer[] renderers = this.transform.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				tmpRender = renderers[i];
				break;
			}
			return tmpRender;
		}
	}
	void Start()
	{
		// Caches the first child renderer's material instance. Init can only reset the dissolve
		// value once this has run.
		mMaterial = RoleRender.material;
		if (easyShadow)
		{
			easyShadow.SetActive(true);
		}
	}

	void Update()
	{
		if (curDistance < moveDistance)
		{
			if (RoleMeshAnimator)
			{
				RoleMeshAnimator.Play("Move");
			}
			// For example, with distance 12 and speed 0.7 the zombie walks for about 17 s.
			curDistance += Time.deltaTime * moveSpeed;
			transform.Translate(0,0,Time.deltaTime * moveSpeed);
		}
		else
		{
			if (RoleMeshAnimator)
			{
				RoleMeshAnimator.Play("Dead");
			}
			// After the 0.8 s hold, dissolve drops from 2 to 0 over the next 2 s.
			if (dissolveTimer < 0.8f)
			{
				dissolveTimer += Time.deltaTime;
			}
			else
			{
				dissolve -= Time.deltaTime;
				if (mMaterial && mMaterial.HasProperty("_DissolveValue"))
				{
					mMaterial.SetFloat("_DissolveValue", dissolve);
				}
				if (easyShadow)
				{
					easyShadow.SetActive(false);
				}
			}
			// The flag limits the death effect and the count decrement to once per life.
			if (!isSpawnDeadFx)
			{
				GameObject effect = ResourcePoolManager.GetInstance().SpawnResourceSynchronous(919503070);
				effect.transform.position = transform.position;
				effect.transform.rotation = this.transform.rotation;
				if (zombieSpawn)
				{
					zombieSpawn.currentZombiesCount--;
				}
				
				isSpawnDeadFx = true;
			}
			// The flag stops a second despawn while Update keeps running on the same object.
			if (dissolve <= 0 && !m_isDestoryed)
			{
				ResourcePoolManager.GetInstance().DespawnResource(transform);
				m_isDestoryed = true;
			}

		}
	}

	/// <summary>
	/// Restores every per-life field so a pooled object starts over: walking, the shadow shown, and
	/// dissolve at 2.
	/// </summary>
	public void Init()
	{
		if (mMaterial && mMaterial.HasProperty("_DissolveValue"))
		{
			mMaterial.SetFloat("_DissolveValue", 2f);
		}
		if(easyShadow)
		{
			easyShadow.SetActive(true);
		}
		m_isDestoryed = false;
		isSpawnDeadFx = false;
		curDistance = 0;
		dissolve = 2f; dissolveTimer = 0f;
	}

	public void InitZombieMoveValue(float distance,float speed)
	{
		moveDistance = distance;
		moveSpeed = speed;
	}
}
