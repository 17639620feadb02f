/*
 * Keeps a pool of Unity GameObjects, each wrapped in a CVisual record and keyed by a short index.
 * Instances are loaded from resources, handed back to callers, reused by path when idle, and
 * destroyed once they have been idle too long. Almost every public method takes an index, resolves
 * it through SetVisual into the shared m_pVisual cache, and then works on that entry's transform,
 * legacy animation, particles, trails, renderers or materials. Parent and child links between
 * indices let visuals attach to bone sockets and pass renderer changes down the tree. Trail
 * renderers are switched on one step late, through a queue that Update drains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CVisualManager : CManager
{
	/// <summary>
	/// Cache of the most recently resolved entry. SetVisual fills it and most methods read it right
	/// after that call. Any call that resolves another index in between replaces it, such as
	/// GetVisual, a child RendererEnable or AnimationPlay.
	/// </summary>
	private CVisual m_pVisual;
	private Dictionary<short, CVisual> m_dicVisual;
	/// <summary>
	/// Next index candidate for AddVisual. It starts at 1, so 0 never names a visual until the
	/// counter wraps. This lets 0 mean "none" for parent links, GetChildIndex and AddNotUseVisual.
	/// </summary>
	private short m_sCount;
	/// <summary>
	/// Indices whose trail renderers wait to be switched on by UpdateTrailRenderer. The same index
	/// can appear more than once.
	/// </summary>
	private List<short> m_lstEnableTrail = new List<short>();

	public Dictionary<short, CVisual> dicVisual
	{
		get
		{
			return this.m_dicVisual;
		}
		set
		{
			this.m_dicVisual = value;
		}
	}

	public CVisualManager() : base(CManager.EManagerID.MI_START_INIT, 3.40282347E+38f)
	{
		this.m_dicVisual = new Dictionary<short, CVisual>();
		this.m_sCount = 1;
	}

	public CVisualManager(CManager.EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
	{
		this.m_dicVisual = new Dictionary<short, CVisual>();
		this.m_sCount = 1;
	}

	public override void OnDestroy()
	{
		// Entries are destroyed before the dictionary is dropped. After this no other method can
		// run, because they all read m_dicVisual.
		this.ClearVisual();
		this.m_dicVisual = null;
	}

	private void ClearVisual()
	{
		// Keys are copied first because removing from a Dictionary while enumerating its Keys
		// throws InvalidOperationException.
		List<short> lstKey = new List<short>();
		foreach (short item in this.m_dicVisual.Keys)
		{
			lstKey.Add(item);
		}
		for (short sLoop = 0; sLoop < (short)lstKey.Count; sLoop += 1)
		{
			// Object.Destroy takes effect at the end of the frame, so the GameObject can outlive
			// its entry briefly.
			UnityEngine.Object.Destroy(this.m_dicVisual[lstKey[(int)sLoop]].pGameObject);
			this.m_dicVisual[lstKey[(int)sLoop]].OnDestroy();
			this.m_dicVisual[lstKey[(int)sLoop]] = null;
			this.m_dicVisual.Remove(lstKey[(int)sLoop]);
		}
		this.m_dicVisual.Clear();
		lstKey.Clear();
		lstKey = null;
		// The cache is cleared so SetVisual cannot hand out a removed entry.
		this.m_pVisual = null;
	}

	/// <summary>
	/// Detaches every visual from its parent transform. It adds a CLockPosition component where
	/// none exists, then calls Reset and Resume on it. Entries whose transform is already destroyed
	/// are skipped.
	/// </summary>
	public void ParentNullAllVisual()
	{
		foreach (short item in this.m_dicVisual.Keys)
		{
			if (!(this.m_dicVisual[item].pTransform == null))
			{
				this.m_dicVisual[item].pTransform.parent = null;
				CLockPosition cLockPosition = (CLockPosition)this.m_dicVisual[item].pGameObject.GetComponent(typeof(CLockPosition));
				if (cLockPosition == null)
				{
					cLockPosition = (CLockPosition)this.m_dicVisual[item].pGameObject.AddComponent(typeof(CLockPosition));
				}
				cLockPosition.Reset();
				cLockPosition.Resume();
			}
		}
	}

	/// <summary>
	/// Unparents and releases every visual through SetUseVisual, which also disables it and unlinks
	/// it from its parent's child list. Only the child lists change, not the dictionary, so
	/// enumerating it here is allowed.
	/// </summary>
	public void OffSetUseVisual()
	{
		foreach (short item in this.m_dicVisual.Keys)
		{
			if (this.m_dicVisual[item].pTransform != null)
			{
				this.m_dicVisual[item].pTransform.parent = null;
			}
			this.SetUseVisual(item, false);
		}
	}

	public override void Init()
	{
	}

	public override IEnumerator LoadFromFile()
	{
		// Waits one frame, then reports completion to the game-main manager. Nothing is read from
		// disk here.
		yield return null;
		CGameMain pGameMain = (CGameMain)this.Manager(CManager.EManagerID.MI_GAME_MAIN);
		pGameMain.AddManagerLoadComplete();
		yield break;
	}

	public override void Update()
	{
		this.UpdateTrailRenderer();
	}

	/// <summary>
	/// Drains m_lstEnableTrail. Each queued index is either served, by switching its trails on, or
	/// dropped. Dropping happens when the entry is gone or when its request was cancelled.
	/// </summary>
	private void UpdateTrailRenderer()
	{
		for (int i = 0; i < this.m_lstEnableTrail.Count; i++)
		{
			// SetVisual fails when the index is unknown or its GameObject is destroyed; the
			// request is then discarded.
			if (this.SetVisual(this.m_lstEnableTrail[i]))
			{
				if (this.m_pVisual != null)
				{
					// A zero stamp means TrailRendererEnable(false) cancelled the request after it
					// was queued, or an earlier copy already served it. The entry is dropped
					// without enabling anything.
					if (this.m_pVisual.fDelayRendererEnableTime == 0f)
					{
						this.m_lstEnableTrail.RemoveAt(i);
						// Stepping i back keeps the loop on the element that RemoveAt shifted into
						// slot i.
						i--;
					}
					else if (this.m_pVisual.fDelayRendererEnableTime < Time.time)
					{
						// Because the test is strictly less-than, a request stays queued while
						// Time.time still equals the stamp set by TrailRendererEnable. For
						// example, a stamp of 10.0 is served once Time.time reads 10.02. The stamp
						// is zeroed so duplicate queue entries fall into the branch above.
						this.m_pVisual.fDelayRendererEnableTime = 0f;
						if (this.m_pVisual.lstTrailRenderer != null)
						{
							for (int j = 0; j < this.m_pVisual.lstTrailRenderer.Count; j++)
							{
								this.m_pVisual.lstTrailRenderer[j].enabled = true;
							}
						}
						this.m_lstEnableTrail.RemoveAt(i);
						i--;
					}
				}
			}
			else
			{
				this.m_lstEnableTrail.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Destroys idle visuals whose fUseTime plus fTime lies before Time.time. For example, an idle
	/// entry with fUseTime 30 and fTime 10 goes on the first call after Time.time passes 40.
	/// Entries in use are never touched.
	/// </summary>
	public void UpdateNotUseTimeRemoveVisual(float fTime)
	{
		CUIManager cUIManager = (CUIManager)this.Manager(CManager.EManagerID.MI_UI_MANAGER);
		List<short> lstKey = new List<short>();
		CVisual cVisual = null;
		foreach (short item in this.m_dicVisual.Keys)
		{
			cVisual = this.m_dicVisual[item];
			if (cVisual != null && !cVisual.GetUse() && cVisual.fUseTime + fTime < Time.time)
			{
				// When the UI manager exists, any dynamic UI registered under the GameObject's
				// name is removed first. A visual whose GameObject is already destroyed has no
				// name to look up, so it is only queued for removal.
				if (cUIManager != null)
				{
					if (cVisual.pGameObject == null)
					{
						lstKey.Add(item);
						continue;
					}
					cUIManager.pGamePlayUI.RemoveDynamicUI(cVisual.pGameObject.name, true);
				}
				lstKey.Add(item);
			}
		}
		// Destruction runs after the enumeration ends, since DestroyVisual removes keys from
		// m_dicVisual.
		for (short sLoop = 0; sLoop < (short)lstKey.Count; sLoop += 1)
		{
			this.DestroyVisual(lstKey[(int)sLoop]);
		}
		lstKey.Clear();
		lstKey = null;
	}

	/// <summary>
	/// Wraps an existing GameObject under the next free index, with no resource load and no NavMesh
	/// snapping. Example: counter 5 with keys 5 and 6 taken; the loop moves to 7, the visual gets 7
	/// and the counter becomes 8.
	/// </summary>
	private CVisual AddVisual(GameObject gameObject)
	{
		while (this.m_dicVisual.ContainsKey(this.m_sCount))
		{
			this.m_sCount += 1;
		}
		CVisual cVisual = new CVisual();
		cVisual.pGameObject = gameObject;
		cVisual.pTransform = gameObject.transform;
		cVisual.sVisualIndex = this.m_sCount;
		this.m_sCount += 1;
		this.m_dicVisual.Add(cVisual.sVisualIndex, cVisual);
		return cVisual;
	}

	/// <summary>
	/// Loads strPath through ResourceSwitcher and instantiates it under the next free index. When
	/// the resource is missing it returns null and the counter does not advance past the free slot.
	/// </summary>
	private CVisual AddVisual(string strPath, Vector3 v3Position = default(Vector3), Quaternion qRotation = default(Quaternion))
	{
		while (this.m_dicVisual.ContainsKey(this.m_sCount))
		{
			this.m_sCount += 1;
		}
		UnityEngine.Object @object = ResourceSwitcher.Load(strPath);
		if (@object == null)
		{
			return null;
		}
		CVisual cVisual = new CVisual();
		// The spawn point snaps to the nearest NavMesh point within 100 units across all areas.
		// When none is found, the requested position is kept. This applies to every visual created
		// here, and the hit goes into the shared CDefine.pNavMeshHit.
		if (NavMesh.SamplePosition(v3Position, out CDefine.pNavMeshHit, 100f, NavMesh.AllAreas))
		{
			v3Position = CDefine.pNavMeshHit.position;
		}
		cVisual.pGameObject = (UnityEngine.Object.Instantiate(@object, v3Position, qRotation) as GameObject);
		cVisual.pTransform = cVisual.pGameObject.transform;
		// Both AddVisual overloads draw from the same counter, so their indices never collide with
		// each other.
		cVisual.sVisualIndex = this.m_sCount;
		this.m_sCount += 1;
		this.m_dicVisual.Add(cVisual.sVisualIndex, cVisual);
		return cVisual;
	}

	/// <summary>
	/// Pool acquire. It reuses an idle entry with the same path and after-effect flag, placed at
	/// the given position and rotation, or creates a new one. An empty path returns null.
	/// </summary>
	public CVisual AddNotUseVisual(string strPath, bool bUnit = false, Vector3 v3Position = default(Vector3), Quaternion qRotation = default(Quaternion), bool bAfterEffect = false)
	{
		if (string.IsNullOrEmpty(strPath))
		{
			return null;
		}
		short sDestroyIndex = 0;
		CVisual cVisual = null;
		foreach (short item in this.m_dicVisual.Keys)
		{
			cVisual = this.m_dicVisual[item];
			// Dictionary key order is unspecified, so when several idle copies match, any one of
			// them may be chosen.
			if (cVisual != null && !cVisual.GetUse() && cVisual.strPath == strPath && cVisual.bAfterEffect == bAfterEffect)
			{
				this.SetUseVisual(item, true);
				cVisual.Init(strPath, bUnit, bAfterEffect);
				cVisual.bReCycle = true;
				// An idle entry whose transform is destroyed cannot be reused. Its index is
				// remembered and the search stops, so it can be destroyed after the enumeration
				// and replaced by a fresh instance.
				if (cVisual.pTransform == null)
				{
					sDestroyIndex = cVisual.sVisualIndex;
					break;
				}
				cVisual.pTransform.position = v3Position;
				cVisual.pTransform.rotation = qRotation;
				return cVisual;
			}
		}
		if (sDestroyIndex != 0)
		{
			this.DestroyVisual(sDestroyIndex);
		}
		// Reached when no idle match exists or a dead one was found. A failed resource load
		// returns null.
		cVisual = this.AddVisual(strPath, v3Position, qRotation);
		if (cVisual != null)
		{
			cVisual.Init(strPath, bUnit, bAfterEffect);
			cVisual.bReCycle = false;
		}
		return cVisual;
	}

	/// <summary>
	/// Same search as AddNotUseVisual, but read-only: the entry is neither marked used nor moved.
	/// </summary>
	public CVisual GetNotUseVisual(string strPath, bool bAfterEffect = false)
	{
		if (string.IsNullOrEmpty(strPath))
		{
			return null;
		}
		CVisual result = null;
		foreach (short item in this.m_dicVisual.Keys)
		{
			CVisual cVisual = this.m_dicVisual[item];
			if (cVisual != null && !cVisual.GetUse() && cVisual.strPath == strPath && cVisual.bAfterEffect == bAfterEffect)
			{
				result = cVisual;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Creates an instance ahead of time at the origin and initialises it, then marks it idle and
	/// disabled under parent. A later AddNotUseVisual with the same path and flag can pick it up.
	/// parent is dereferenced without a check, so it must not be null.
	/// </summary>
	public CVisual PreLoadVisual(string strPath, GameObject parent, bool bUnit = false, bool bAfterEffect = false)
	{
		if (string.IsNullOrEmpty(strPath))
		{
			return null;
		}
		CVisual cVisual = this.AddVisual(strPath, Vector3.zero, Quaternion.identity);
		if (cVisual == null)
		{
			return null;
		}
		cVisual.Init(strPath, bUnit, bAfterEffect);
		cVisual.SetUse(false);
		cVisual.Enable(false, false);
		cVisual.pTransform.parent = parent.transform;
		return cVisual;
	}

	/// <summary>
	/// Removes one entry. When SetVisual fails but m_pVisual is still set, the entry exists but its
	/// GameObject was destroyed, and it is removed anyway. Only an unknown index returns false.
	/// </summary>
	public bool DestroyVisual(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex) && this.m_pVisual == null)
		{
			return false;
		}
		UnityEngine.Object.Destroy(this.m_pVisual.pGameObject);
		this.m_pVisual.OnDestroy();
		// Clearing the cache stops later lookups from returning the removed entry.
		this.m_pVisual = null;
		this.m_dicVisual.Remove(sVisualIndex);
		return true;
	}

	/// <summary>
	/// The use flag and the enabled state change together. Releasing also unlinks the entry from
	/// its parent's child list, so a parent's RendererEnable no longer reaches it.
	/// </summary>
	public void SetUseVisual(short sVisualIndex, bool bUse)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.SetUse(bUse);
		this.m_pVisual.Enable(bUse, false);
		if (!bUse)
		{
			this.RemoveChild(sVisualIndex);
		}
	}

	/// <summary>
	/// Clears only the use flag of unit visuals. Unlike SetUseVisual, it neither disables them nor
	/// unlinks them from a parent.
	/// </summary>
	public void ClearUseUnitBody()
	{
		CVisual cVisual = null;
		foreach (short sVisualIndex in this.m_dicVisual.Keys)
		{
			if (this.m_dicVisual.ContainsKey(sVisualIndex))
			{
				cVisual = this.m_dicVisual[sVisualIndex];
				if (cVisual.bUnit)
				{
					cVisual.SetUse(false);
				}
			}
		}
	}

	/// <summary>
	/// Hides the renderers of every idle unit visual and deactivates its GameObject; visuals in use
	/// are untouched. Each step goes through SetVisual, leaving m_pVisual on the last entry
	/// processed.
	/// </summary>
	public void NoneUnitRenderer(bool bValue)
	{
		CVisual cVisual = null;
		foreach (short sVisualIndex in this.m_dicVisual.Keys)
		{
			if (this.m_dicVisual.ContainsKey(sVisualIndex))
			{
				cVisual = this.m_dicVisual[sVisualIndex];
				if (cVisual.bUnit && !cVisual.GetUse())
				{
					this.RendererEnable(cVisual.sVisualIndex, false, false);
					this.Active(cVisual.sVisualIndex, false);
				}
			}
		}
	}

	/// <summary>
	/// Destroys every idle unit visual. Indices are collected first because DestroyVisual removes
	/// keys.
	/// </summary>
	public void NoneUnitDestroy(bool bValue)
	{
		List<short> lstKey = new List<short>();
		CVisual cVisual = null;
		foreach (short item in this.m_dicVisual.Keys)
		{
			if (this.m_dicVisual.ContainsKey(item))
			{
				cVisual = this.m_dicVisual[item];
				if (cVisual.bUnit && !cVisual.GetUse())
				{
					lstKey.Add(item);
				}
			}
		}
		for (int i = 0; i < lstKey.Count; i++)
		{
			this.DestroyVisual(lstKey[i]);
		}
		lstKey.Clear();
		lstKey = null;
	}

	/// <summary>
	/// Returns null when the index is unknown or its GameObject has been destroyed.
	/// </summary>
	public CVisual GetVisual(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return null;
		}
		return this.m_pVisual;
	}

	/// <summary>
	/// Resolves an index into m_pVisual. It returns true only when the entry exists and its
	/// GameObject is alive, and skips the dictionary lookup when the cache already holds that
	/// index.
	/// </summary>
	public bool SetVisual(short sVisualIndex)
	{
		if (this.m_pVisual != null && this.m_pVisual.sVisualIndex == sVisualIndex)
		{
			// Unity's == reports a destroyed UnityEngine.Object as null, which is how a dead
			// GameObject is detected. The entry is marked unused but stays in both the dictionary
			// and the cache.
			if (this.m_pVisual.pGameObject == null || this.m_pVisual.pGameObject.gameObject == null)
			{
				this.m_pVisual.SetUse(false);
				return false;
			}
			return true;
		}
		else
		{
			// An unknown index leaves the cache null. DestroyVisual relies on this to tell a
			// missing entry from a destroyed one.
			this.m_pVisual = null;
			if (this.m_dicVisual.ContainsKey(sVisualIndex))
			{
				this.m_pVisual = this.m_dicVisual[sVisualIndex];
				if (this.m_pVisual.pGameObject == null || this.m_pVisual.pGameObject.gameObject == null)
				{
					this.m_pVisual.SetUse(false);
					return false;
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// The clip plays only if the legacy Animation holds it. strMotion is still recorded as the
	/// only list entry and as the last animation in every case.
	/// </summary>
	public void AnimationPlay(short sVisualIndex, string strMotion)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.pAnimation.GetClip(strMotion) != null)
		{
			this.m_pVisual.pAnimation.Play(strMotion);
		}
		this.m_pVisual.lstAnimation.Clear();
		this.m_pVisual.lstAnimation.Add(strMotion);
		this.m_pVisual.strLastAnimation = strMotion;
	}

	/// <summary>
	/// Speed is set before playing. AnimationPlay resolves the index again, which hits the cache.
	/// </summary>
	public void AnimationSpeed(short sVisualIndex, string strMotion, float fSpeed)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.pAnimation.GetClip(strMotion) != null)
		{
			this.m_pVisual.pAnimation[strMotion].speed = fSpeed;
		}
		this.AnimationPlay(sVisualIndex, strMotion);
	}

	/// <summary>
	/// Queued clips are not added to lstAnimation, so IsAnimationInList does not see them.
	/// </summary>
	public void AnimationPlayQueued(short sVisualIndex, string strMotion)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.pAnimation.GetClip(strMotion) != null)
		{
			this.m_pVisual.pAnimation.PlayQueued(strMotion);
		}
	}

	public void AnimationStop(short sVisualIndex, string strMotion)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.pAnimation.GetClip(strMotion) != null)
		{
			this.m_pVisual.pAnimation.Stop(strMotion);
		}
	}

	/// <summary>
	/// Matching is by substring, so "attack" matches a recorded "attack01".
	/// </summary>
	public bool IsAnimationInList(short sVisualIndex, string strMotion)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return false;
		}
		for (int i = 0; i < this.m_pVisual.lstAnimation.Count; i++)
		{
			if (this.m_pVisual.lstAnimation[i].Contains(strMotion))
			{
				return true;
			}
		}
		return false;
	}

	public void AnimationRewind(short sVisualIndex, string strMotion)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.pAnimation.GetClip(strMotion) != null)
		{
			this.m_pVisual.pAnimation.Rewind(strMotion);
		}
	}

	/// <summary>
	/// Returns 0 for an unknown index, a destroyed object or a missing clip. AnimationState.length
	/// is the clip's length in seconds and is not divided by the speed set in AnimationSpeed.
	/// </summary>
	public float AnimationLength(short sVisualIndex, string strMotion)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return 0f;
		}
		if (this.m_pVisual.pAnimation.GetClip(strMotion) != null)
		{
			return this.m_pVisual.pAnimation[strMotion].length;
		}
		return 0f;
	}

	public void SetPosition(short sVisualIndex, Vector3 v3Position)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.pTransform.position = v3Position;
	}

	public void SetLocalPosition(short sVisualIndex, Vector3 v3Position)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.pTransform.localPosition = v3Position;
	}

	public Vector3 GetLocalPosition(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Vector3.zero;
		}
		return this.m_pVisual.pTransform.localPosition;
	}

	/// <summary>
	/// Only the world Y is replaced; X and Z keep their current values.
	/// </summary>
	public void SetPositionY(short sVisualIndex, float fY)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		Vector3 position = this.m_pVisual.pTransform.position;
		position.y = fY;
		this.m_pVisual.pTransform.position = position;
	}

	public Vector3 GetPosition(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Vector3.zero;
		}
		return this.m_pVisual.pTransform.position;
	}

	public void SetLocalRotation(short sVisualIndex, Vector3 v3Rotate)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.pTransform.localEulerAngles = v3Rotate;
	}

	/// <summary>
	/// Transform.Rotate adds the Euler angles to the current rotation in local space. The
	/// Quaternion overload below sets an absolute world rotation instead.
	/// </summary>
	public void SetRotation(short sVisualIndex, Vector3 v3Rotate)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.pTransform.Rotate(v3Rotate);
	}

	public void SetRotation(short sVisualIndex, Quaternion qRotation)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.pTransform.rotation = qRotation;
	}

	public Quaternion GetRotation(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Quaternion.identity;
		}
		return this.m_pVisual.pTransform.rotation;
	}

	public void ResetRotation(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.pTransform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// Uses the visual's current world position as the origin of the look direction.
	/// </summary>
	public void LookRotation(short sVisualIndex, Vector3 v3TargetPosition)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.LookRotation(sVisualIndex, v3TargetPosition, this.m_pVisual.pTransform.position);
	}

	public void LookRotation(short sVisualIndex, Vector3 v3TargetPosition, Vector3 v3Position)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		// Faces the direction from v3Position toward v3TargetPosition with world up; only the
		// direction matters, not the distance.
		this.m_pVisual.pTransform.rotation = Quaternion.LookRotation(v3TargetPosition - v3Position);
	}

	/// <summary>
	/// Reports the renderer state of the first particle system that has a saved entry in
	/// dicSaveParticleSystem. It returns false when no system has one.
	/// </summary>
	public bool IsParticleEnable(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return false;
		}
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null && this.m_pVisual.dicSaveParticleSystem.ContainsKey(particleSystem.name))
				{
					return particleSystem.GetComponent<Renderer>().enabled;
				}
			}
		}
		return false;
	}

	public void SetParticleEnable(short sVisualIndex, bool bEnable)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null && this.m_pVisual.dicSaveParticleSystem.ContainsKey(particleSystem.name))
				{
					// Enabling shows the renderer, then Clear and Play restart the effect from
					// empty. Disabling stops emission before hiding the renderer.
					if (bEnable)
					{
						particleSystem.GetComponent<Renderer>().enabled = bEnable;
						particleSystem.Clear();
						particleSystem.Play();
					}
					else
					{
						particleSystem.Stop();
						particleSystem.GetComponent<Renderer>().enabled = bEnable;
					}
				}
			}
		}
		// Trails follow the same flag, and switching them on is deferred through m_lstEnableTrail.
		this.TrailRendererEnable(sVisualIndex, bEnable);
	}

	/// <summary>
	/// This overload matches systems by name alone. It needs no saved entry and leaves trail
	/// renderers alone.
	/// </summary>
	public void SetParticleEnable(short sVisualIndex, string strBip, bool bEnable)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null && particleSystem.name == strBip)
				{
					if (bEnable)
					{
						particleSystem.GetComponent<Renderer>().enabled = bEnable;
						particleSystem.Clear();
						particleSystem.Play();
					}
					else
					{
						particleSystem.Stop();
						particleSystem.GetComponent<Renderer>().enabled = bEnable;
					}
				}
			}
		}
	}

	public void SetParticleScale(short sVisualIndex, float fScale)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null && this.m_pVisual.dicSaveParticleSystem.ContainsKey(particleSystem.name))
				{
					// A scale of 0 restores the saved size. Any other value multiplies the saved
					// size, not the current one, so repeated calls do not compound. With saved 2:
					// scale 1.5 gives 3, then scale 0 gives 2 again.
					if (fScale == 0f)
					{
						particleSystem.startSize = this.m_pVisual.dicSaveParticleSystem[particleSystem.name].fStartSize;
					}
					else
					{
						particleSystem.startSize = this.m_pVisual.dicSaveParticleSystem[particleSystem.name].fStartSize * fScale;
					}
				}
			}
		}
		// Trail widths follow the same rule, using start and end widths saved in dicTrailRenderer
		// under the trail's name.
		if (this.m_pVisual.lstTrailRenderer != null)
		{
			for (int j = 0; j < this.m_pVisual.lstTrailRenderer.Count; j++)
			{
				TrailRenderer trailRenderer = this.m_pVisual.lstTrailRenderer[j];
				if (trailRenderer != null && this.m_pVisual.dicTrailRenderer.ContainsKey(trailRenderer.name))
				{
					if (fScale == 0f)
					{
						trailRenderer.startWidth = this.m_pVisual.dicTrailRenderer[trailRenderer.name].startWidth;
						trailRenderer.endWidth = this.m_pVisual.dicTrailRenderer[trailRenderer.name].endWidth;
					}
					else
					{
						trailRenderer.startWidth = this.m_pVisual.dicTrailRenderer[trailRenderer.name].startWidth * fScale;
						trailRenderer.endWidth = this.m_pVisual.dicTrailRenderer[trailRenderer.name].endWidth * fScale;
					}
				}
			}
		}
	}

	/// <summary>
	/// Restarts every particle system, whether or not it has a saved entry; renderer state is left
	/// as it is.
	/// </summary>
	public void SetParticlePlay(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null)
				{
					particleSystem.Clear();
					particleSystem.Play();
				}
			}
		}
	}

	/// <summary>
	/// Restores start size only; trail widths keep whatever SetParticleScale last gave them.
	/// </summary>
	public void RevertParticleScale(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null && this.m_pVisual.dicSaveParticleSystem.ContainsKey(particleSystem.name))
				{
					particleSystem.startSize = this.m_pVisual.dicSaveParticleSystem[this.m_pVisual.lstParticleSystem[i].name].fStartSize;
				}
			}
		}
	}

	/// <summary>
	/// Only particle systems with a saved entry receive the color.
	/// </summary>
	public void SetParticleColor(short sVisualIndex, Color color)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null && this.m_pVisual.dicSaveParticleSystem.ContainsKey(particleSystem.name))
				{
					particleSystem.startColor = color;
				}
			}
		}
	}

	public void SetLowGraphicParticle(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null && this.m_pVisual.dicSaveParticleSystem.ContainsKey(particleSystem.name))
				{
					// Emission is halved from the saved rate, so 20 becomes 10 and a second call
					// still gives 10. A saved rate of 1 or less is left as it is.
					if (1f < this.m_pVisual.dicSaveParticleSystem[particleSystem.name].fEmissionRate)
					{
						particleSystem.emissionRate = this.m_pVisual.dicSaveParticleSystem[particleSystem.name].fEmissionRate * 0.5f;
					}
				}
			}
		}
		// Every trail renderer of this visual is switched off, whether or not it has a saved
		// entry.
		if (this.m_pVisual.lstTrailRenderer != null)
		{
			for (int j = 0; j < this.m_pVisual.lstTrailRenderer.Count; j++)
			{
				TrailRenderer trailRenderer = this.m_pVisual.lstTrailRenderer[j];
				if (trailRenderer != null)
				{
					trailRenderer.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Returns the largest startDelay plus duration among the particle systems. For example,
	/// systems with 0.5 + 2 and 0 + 1.5 give 2.5. Looping is not considered, and the result is 0
	/// when there are none.
	/// </summary>
	public float GetParticleDurationTime(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return 0f;
		}
		float fDuration = 0f;
		if (this.m_pVisual.lstParticleSystem != null)
		{
			for (int i = 0; i < this.m_pVisual.lstParticleSystem.Count; i++)
			{
				ParticleSystem particleSystem = this.m_pVisual.lstParticleSystem[i];
				if (particleSystem != null)
				{
					if (fDuration < particleSystem.startDelay + particleSystem.duration)
					{
						fDuration = particleSystem.startDelay + particleSystem.duration;
					}
				}
			}
		}
		return fDuration;
	}

	public void SetScale(short sVisualIndex, Vector3 v3Scale)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.pTransform.localScale = v3Scale;
	}

	public void SetScale(short sVisualIndex, float fScale)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		// Writes through the shared CDefine.v3Temp, overwriting whatever it held.
		CDefine.v3Temp.x = (CDefine.v3Temp.y = (CDefine.v3Temp.z = fScale));
		this.m_pVisual.pTransform.localScale = CDefine.v3Temp;
	}

	public Vector3 GetScale(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Vector3.one;
		}
		return this.m_pVisual.pTransform.localScale;
	}

	public void SetScaleBip(short sVisualIndex, string strBip, Vector3 v3Scale)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		// strBip must be a key of dicBipSocket. The indexer is used directly here and throws
		// KeyNotFoundException otherwise, while the PositionBip methods check the key first.
		this.m_pVisual.dicBipSocket[strBip].transform.localScale = v3Scale;
	}

	public void SetScaleBip(short sVisualIndex, string strBip, float fScale)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		CDefine.v3Temp.x = (CDefine.v3Temp.y = (CDefine.v3Temp.z = fScale));
		this.m_pVisual.dicBipSocket[strBip].transform.localScale = CDefine.v3Temp;
	}

	public Vector3 GetScaleBip(short sVisualIndex, string strBip)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Vector3.one;
		}
		return this.m_pVisual.dicBipSocket[strBip].transform.localScale;
	}

	public void EnableCollider(short sVisualIndex, bool bValue)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstCollider != null)
		{
			for (int i = 0; i < this.m_pVisual.lstCollider.Count; i++)
			{
				this.m_pVisual.lstCollider[i].enabled = bValue;
			}
		}
	}

	/// <summary>
	/// GetActive reads activeInHierarchy, so it can return false after Active(true) when an
	/// ancestor is inactive.
	/// </summary>
	public void Active(short sVisualIndex, bool bValue)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.pGameObject.gameObject.SetActive(bValue);
	}

	public bool GetActive(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return false;
		}
		return this.m_pVisual.pGameObject.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Visibility is read from the first non-null renderer whose name is not in this list. It
	/// returns false when there is no such renderer.
	/// </summary>
	public bool IsRendererEnable(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return false;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null) && !(renderer.name == "arrow") && !(renderer.name == "sword") && !(renderer.name == "sword02") && !(renderer.name == "weapon") && !(renderer.name == "bone"))
				{
					return renderer.enabled;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Unless bOnlyChild is set, this changes the visual's own renderer, every renderer in
	/// lstRenderer and the three UI sprites. For unit visuals it then passes the change to in-use
	/// children, including their particles and trails.
	/// </summary>
	public void RendererEnable(short sVisualIndex, bool bValue, bool bOnlyChild = false)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (!bOnlyChild)
		{
			if (this.m_pVisual.pGameObject.GetComponent<Renderer>())
			{
				this.m_pVisual.pGameObject.GetComponent<Renderer>().enabled = bValue;
			}
			if (this.m_pVisual.lstRenderer != null)
			{
				for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
				{
					Renderer renderer = this.m_pVisual.lstRenderer[i];
					if (!(renderer == null))
					{
						renderer.enabled = bValue;
					}
				}
			}
			if (this.m_pVisual.uiSpriteShadow != null)
			{
				this.m_pVisual.uiSpriteShadow.enabled = bValue;
			}
			if (this.m_pVisual.uiSpriteArrow != null)
			{
				this.m_pVisual.uiSpriteArrow.enabled = bValue;
			}
			if (this.m_pVisual.uiSprite3v3Mark != null)
			{
				this.m_pVisual.uiSprite3v3Mark.enabled = bValue;
			}
		}
		if (this.m_pVisual.bUnit)
		{
			// The entry is held in a local because GetVisual and the recursive call replace
			// m_pVisual. Reading m_pVisual after the first child would walk that child's list
			// instead.
			CVisual cVisual = this.m_pVisual;
			for (int i = 0; i < cVisual.lstChildVisualIndex.Count; i++)
			{
				CVisual visual = this.GetVisual(cVisual.lstChildVisualIndex[i]);
				if (visual != null && visual.GetUse())
				{
					// Children receive bOnlyChild false, so each child's own renderers change and
					// a unit child recurses into its own children.
					this.RendererEnable(visual.sVisualIndex, bValue, false);
					this.SetParticleEnable(visual.sVisualIndex, bValue);
				}
			}
		}
	}

	/// <summary>
	/// Switches only the first renderer whose transform name equals strBip.
	/// </summary>
	public void RendererEnable(short sVisualIndex, string strBip, bool bValue)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (renderer.transform.name == strBip)
					{
						renderer.enabled = bValue;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Undoes SetMonsterPartTexture by putting saved _MainTex textures back slot by slot. Slots
	/// with no saved texture, or a null one, are skipped. The saved map is then emptied, so a
	/// second call changes nothing.
	/// </summary>
	public void RestoreMonsterPartTexture(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.dicTexturePart == null)
		{
			return;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (this.m_pVisual.dicTexturePart.ContainsKey(renderer.name))
					{
						string name = renderer.name;
						if (renderer.materials != null)
						{
							for (int j = 0; j < renderer.materials.Length; j++)
							{
								Texture texture = null;
								if (j < this.m_pVisual.dicTexturePart[name].Count)
								{
									texture = this.m_pVisual.dicTexturePart[name][j];
								}
								if (!(texture == null))
								{
									renderer.materials[j].SetTexture("_MainTex", texture);
								}
							}
						}
					}
				}
			}
		}
		this.m_pVisual.dicTexturePart.Clear();
	}

	/// <summary>
	/// Replaces _MainTex per material slot, with paths looked up by renderer name. Renderers named
	/// FX_blackshadow are skipped, and a new saved-texture map is created on each call.
	/// </summary>
	public void SetMonsterPartTexture(short sVisualIndex, Dictionary<string, List<string>> dicTexturePart)
	{
		if (dicTexturePart == null)
		{
			return;
		}
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.dicTexturePart = new Dictionary<string, List<Texture>>();
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (!(renderer.name == "FX_blackshadow"))
					{
						if (dicTexturePart.ContainsKey(renderer.name))
						{
							string name = renderer.name;
							// Reading Renderer.materials gives the renderer its own material
							// instances, so these texture changes do not reach other objects that
							// share the original materials.
							if (renderer.materials != null)
							{
								for (int j = 0; j < renderer.materials.Length; j++)
								{
									string strTexture = string.Empty;
									if (j < dicTexturePart[name].Count)
									{
										strTexture = dicTexturePart[name][j];
									}
									// An empty path, a slot beyond the path list or a failed load
									// all leave that slot unchanged.
									if (!(strTexture == string.Empty))
									{
										Texture2D texture2D = ResourceSwitcher.Load(strTexture, typeof(Texture2D)) as Texture2D;
										if (texture2D != null)
										{
											if (!this.m_pVisual.dicTexturePart.ContainsKey(name))
											{
												this.m_pVisual.dicTexturePart.Add(name, new List<Texture>());
											}
											// The current texture is appended before the first
											// replacement that reaches this count. This gives
											// RestoreMonsterPartTexture something to put back.
											if (this.m_pVisual.dicTexturePart[name].Count <= j)
											{
												this.m_pVisual.dicTexturePart[name].Add(renderer.materials[j].GetTexture("_MainTex"));
											}
											renderer.materials[j].SetTexture("_MainTex", texture2D);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the alpha last stored by the alpha and color methods, or 1 for an unknown index.
	/// </summary>
	public float GetSkinnedMeshTextureAlpha(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return 1f;
		}
		return this.m_pVisual.fShaderAlpha;
	}

	/// <summary>
	/// Fades the sprites and every material. Exactly 1 restores the saved shader and _Color from
	/// dicShader, which is keyed by material name and must hold every material. Other values switch
	/// to the transparent shader only while no card color is set, so card shaders stay.
	/// </summary>
	public void SetSkinnedMeshTextureAlpha(short sVisualIndex, string strProperty, float fValue)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.fShaderAlpha = fValue;
		if (this.m_pVisual.uiSpriteShadow != null)
		{
			this.m_pVisual.uiSpriteShadow.alpha = fValue;
		}
		if (this.m_pVisual.uiSpriteArrow != null)
		{
			this.m_pVisual.uiSpriteArrow.alpha = fValue;
		}
		if (this.m_pVisual.uiSprite3v3Mark != null)
		{
			this.m_pVisual.uiSprite3v3Mark.alpha = fValue;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (renderer.materials != null)
					{
						for (int j = 0; j < renderer.materials.Length; j++)
						{
							if (fValue == 1f)
							{
								renderer.materials[j].shader = (ResourceSwitcher.Load(this.m_pVisual.dicShader[renderer.materials[j].name].strName, typeof(Shader)) as Shader);
								renderer.materials[j].SetColor("_Color", this.m_pVisual.dicShader[renderer.materials[j].name].color);
							}
							else
							{
								if (this.m_pVisual.eCardColor == stCardInfo.e_Color.none)
								{
									renderer.materials[j].shader = (ResourceSwitcher.Load("Transparent/DiffuseZWriteOn", typeof(Shader)) as Shader);
								}
								// The property is written white only on the first fade of each
								// material; the GetInitAlpha and SetInitAlpha flag tracks this.
								if (!this.m_pVisual.dicShader[renderer.materials[j].name].GetInitAlpha())
								{
									renderer.materials[j].SetColor(strProperty, Color.white);
									this.m_pVisual.dicShader[renderer.materials[j].name].SetInitAlpha();
								}
							}
							// Only the alpha channel changes: (1, 0.5, 0.5, 1) with fValue 0.3
							// becomes (1, 0.5, 0.5, 0.3).
							if (renderer.materials[j].HasProperty(strProperty))
							{
								Color color = renderer.materials[j].GetColor(strProperty);
								color.a = fValue;
								renderer.materials[j].SetColor(strProperty, color);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same rules, applied only to the first material whose name contains strPart, after which it
	/// returns. The UI sprites are left alone, but fShaderAlpha is still updated.
	/// </summary>
	public void SetSkinnedMeshTextureAlpha(short sVisualIndex, string strProperty, string strPart, float fValue)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.fShaderAlpha = fValue;
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (renderer.materials != null)
					{
						for (int j = 0; j < renderer.materials.Length; j++)
						{
							if (renderer.materials[j].name.Contains(strPart))
							{
								if (fValue == 1f)
								{
									renderer.materials[j].shader = (ResourceSwitcher.Load(this.m_pVisual.dicShader[renderer.materials[j].name].strName, typeof(Shader)) as Shader);
									renderer.materials[j].SetColor("_Color", this.m_pVisual.dicShader[renderer.materials[j].name].color);
								}
								else
								{
									if (this.m_pVisual.eCardColor == stCardInfo.e_Color.none)
									{
										renderer.materials[j].shader = (ResourceSwitcher.Load("Transparent/DiffuseZWriteOn", typeof(Shader)) as Shader);
									}
									if (!this.m_pVisual.dicShader[renderer.materials[j].name].GetInitAlpha())
									{
										renderer.materials[j].SetColor(strProperty, Color.white);
										this.m_pVisual.dicShader[renderer.materials[j].name].SetInitAlpha();
									}
								}
								if (renderer.materials[j].HasProperty(strProperty))
								{
									Color color = renderer.materials[j].GetColor(strProperty);
									color.a = fValue;
									renderer.materials[j].SetColor(strProperty, color);
								}
								return;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the color only on materials using Custom/PlanarShadow that have strProperty;
	/// FX_blackshadow renderers are skipped.
	/// </summary>
	public void ChangeShadowAlpha(short sVisualIndex, string strShader, string strProperty, Color color)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (!(renderer.name == "FX_blackshadow"))
					{
						if (renderer.materials != null)
						{
							for (int j = 0; j < renderer.materials.Length; j++)
							{
								if (!(renderer.materials[j].shader.name != "Custom/PlanarShadow"))
								{
									if (renderer.materials[j].HasProperty(strProperty))
									{
										renderer.materials[j].SetColor(strProperty, color);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shaders change only while no card color is set, so card shaders from SetShaderCardColor stay
	/// in place.
	/// </summary>
	public void ChangeShader(short sVisualIndex, string strShader)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (!(renderer.name == "FX_blackshadow"))
					{
						if (renderer.materials != null)
						{
							for (int j = 0; j < renderer.materials.Length; j++)
							{
								if (this.m_pVisual.eCardColor == stCardInfo.e_Color.none)
								{
									renderer.materials[j].shader = (ResourceSwitcher.Load(strShader, typeof(Shader)) as Shader);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Materials are searched in order and the first match wins. Within one material, strProperty
	/// is tried before strProperty2, then strProperty3. It returns white when nothing matches.
	/// </summary>
	public Color GetShaderColor(short sVisualIndex, string strProperty, string strProperty2 = "", string strProperty3 = "")
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Color.white;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (!(renderer.name == "FX_blackshadow"))
					{
						if (renderer.materials != null)
						{
							for (int j = 0; j < renderer.materials.Length; j++)
							{
								if (renderer.materials[j].HasProperty(strProperty))
								{
									return renderer.materials[j].GetColor(strProperty);
								}
								if (renderer.materials[j].HasProperty(strProperty2))
								{
									return renderer.materials[j].GetColor(strProperty2);
								}
								if (renderer.materials[j].HasProperty(strProperty3))
								{
									return renderer.materials[j].GetColor(strProperty3);
								}
							}
						}
					}
				}
			}
		}
		return Color.white;
	}

	/// <summary>
	/// fShaderAlpha takes the alpha of color. The shader is loaded once and applied to every
	/// material when no card color is set or bGrayForce is on. Each property is written only where
	/// the material has it.
	/// </summary>
	public void ChangeShaderColor(short sVisualIndex, string strShader, string strProperty, Color color, string strProperty2 = "", Color color2 = default(Color), string strProperty3 = "", float fValue3 = 0f, bool bGrayForce = false)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.fShaderAlpha = color.a;
		if (this.m_pVisual.lstRenderer != null)
		{
			Shader shader = ResourceSwitcher.Load(strShader, typeof(Shader)) as Shader;
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (!(renderer.name == "FX_blackshadow"))
					{
						if (renderer.materials != null)
						{
							for (int j = 0; j < renderer.materials.Length; j++)
							{
								if (this.m_pVisual.eCardColor == stCardInfo.e_Color.none || bGrayForce)
								{
									renderer.materials[j].shader = shader;
								}
								if (!this.m_pVisual.dicShader[renderer.materials[j].name].GetInitAlpha())
								{
									renderer.materials[j].SetColor(strProperty, Color.white);
									this.m_pVisual.dicShader[renderer.materials[j].name].SetInitAlpha();
								}
								if (renderer.materials[j].HasProperty(strProperty))
								{
									renderer.materials[j].SetColor(strProperty, color);
								}
								if (renderer.materials[j].HasProperty(strProperty2))
								{
									renderer.materials[j].SetColor(strProperty2, color2);
								}
								if (renderer.materials[j].HasProperty(strProperty3))
								{
									renderer.materials[j].SetFloat(strProperty3, fValue3);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Records the card color and points every dicShader entry at that card's shader, keeping the
	/// original colors; none restores the names from dicOriginShader. RestoreShader then applies
	/// them at once. Any enum value not listed only records the color.
	/// </summary>
	public void SetShaderCardColor(short sVisualIndex, stCardInfo.e_Color eColor)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.eCardColor = eColor;
		switch (eColor)
		{
		case stCardInfo.e_Color.none:
			foreach (string current in this.m_pVisual.dicOriginShader.Keys)
			{
				// Entries that already carry the target name are left alone; the others are
				// removed and added again with a new stShader.
				if (!(this.m_pVisual.dicShader[current].strName == this.m_pVisual.dicOriginShader[current].strName))
				{
					this.m_pVisual.dicShader.Remove(current);
					this.m_pVisual.dicShader.Add(current, new CVisual.stShader(this.m_pVisual.dicOriginShader[current].strName, this.m_pVisual.dicOriginShader[current].color));
				}
			}
			break;
		case stCardInfo.e_Color.gray:
			foreach (string current2 in this.m_pVisual.dicOriginShader.Keys)
			{
				if (!(this.m_pVisual.dicShader[current2].strName == "Mobile/GrayScale"))
				{
					this.m_pVisual.dicShader.Remove(current2);
					this.m_pVisual.dicShader.Add(current2, new CVisual.stShader("Mobile/GrayScale", this.m_pVisual.dicOriginShader[current2].color));
				}
			}
			break;
		case stCardInfo.e_Color.black:
			foreach (string current3 in this.m_pVisual.dicOriginShader.Keys)
			{
				if (!(this.m_pVisual.dicShader[current3].strName == "Mobile/BlackScale"))
				{
					this.m_pVisual.dicShader.Remove(current3);
					this.m_pVisual.dicShader.Add(current3, new CVisual.stShader("Mobile/BlackScale", this.m_pVisual.dicOriginShader[current3].color));
				}
			}
			break;
		case stCardInfo.e_Color.white:
			foreach (string current4 in this.m_pVisual.dicOriginShader.Keys)
			{
				if (!(this.m_pVisual.dicShader[current4].strName == "Mobile/WhiteScale"))
				{
					this.m_pVisual.dicShader.Remove(current4);
					this.m_pVisual.dicShader.Add(current4, new CVisual.stShader("Mobile/WhiteScale", this.m_pVisual.dicOriginShader[current4].color));
				}
			}
			break;
		}
		this.RestoreShader(this.m_pVisual.sVisualIndex);
	}

	/// <summary>
	/// Resets alpha to 1 on fShaderAlpha and the sprites. It then reloads each material's shader by
	/// name from dicShader, restores _Color and sets emission and outline colors to black, skipping
	/// FX_blackshadow renderers.
	/// </summary>
	public void RestoreShader(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		this.m_pVisual.fShaderAlpha = 1f;
		if (this.m_pVisual.uiSpriteShadow != null)
		{
			this.m_pVisual.uiSpriteShadow.alpha = 1f;
		}
		if (this.m_pVisual.uiSpriteArrow != null)
		{
			this.m_pVisual.uiSpriteArrow.alpha = 1f;
		}
		if (this.m_pVisual.uiSprite3v3Mark != null)
		{
			this.m_pVisual.uiSprite3v3Mark.alpha = 1f;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (!(renderer.name == "FX_blackshadow"))
					{
						if (renderer.materials != null)
						{
							for (int j = 0; j < renderer.materials.Length; j++)
							{
								renderer.materials[j].shader = (ResourceSwitcher.Load(this.m_pVisual.dicShader[renderer.materials[j].name].strName, typeof(Shader)) as Shader);
								renderer.materials[j].SetColor("_Color", this.m_pVisual.dicShader[renderer.materials[j].name].color);
								renderer.materials[j].SetColor("_EmissionColor", Color.black);
								renderer.materials[j].SetColor("_OutlineColor", Color.black);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the shader name of the first non-null material found, or an empty string when there
	/// is none.
	/// </summary>
	public string GetShaderName(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return string.Empty;
		}
		if (this.m_pVisual.lstRenderer != null)
		{
			for (int i = 0; i < this.m_pVisual.lstRenderer.Count; i++)
			{
				Renderer renderer = this.m_pVisual.lstRenderer[i];
				if (!(renderer == null))
				{
					if (renderer.materials != null)
					{
						for (int j = 0; j < renderer.materials.Length; j++)
						{
							if (renderer.materials[j] != null)
							{
								return renderer.materials[j].shader.name;
							}
						}
					}
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Only in-use children are searched. It returns 0 when none matches, which is safe because
	/// issued indices start at 1.
	/// </summary>
	public short GetChildIndex(short sVisualIndexParent, string strPath)
	{
		CVisual visual = this.GetVisual(sVisualIndexParent);
		if (visual == null)
		{
			return 0;
		}
		for (int i = 0; i < visual.lstChildVisualIndex.Count; i++)
		{
			CVisual visual2 = this.GetVisual(visual.lstChildVisualIndex[i]);
			if (visual2 != null)
			{
				if (visual2.GetUse())
				{
					if (visual2.strPath == strPath)
					{
						return visual2.sVisualIndex;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Links the child to the parent in both directions. RemoveChild runs first so a child sits in
	/// at most one parent's list. Transforms are not touched here; Attach does that.
	/// </summary>
	public void AddChild(short sVisualIndexParent, short sVisualIndexChild)
	{
		CVisual visual = this.GetVisual(sVisualIndexParent);
		if (visual == null)
		{
			return;
		}
		CVisual visual2 = this.GetVisual(sVisualIndexChild);
		if (visual2 == null)
		{
			return;
		}
		this.RemoveChild(visual2.sVisualIndex);
		visual.lstChildVisualIndex.Add(visual2.sVisualIndex);
		visual2.sParentVisualIndex = visual.sVisualIndex;
	}

	public void RemoveChild(short sVisualIndex)
	{
		// Lookups go through GetVisual, so when the parent's GameObject is destroyed its list is
		// not updated. The child's parent index is still cleared.
		CVisual visual = this.GetVisual(sVisualIndex);
		if (visual == null)
		{
			return;
		}
		if (visual.sParentVisualIndex != 0)
		{
			CVisual visual2 = this.GetVisual(visual.sParentVisualIndex);
			if (visual2 != null)
			{
				visual2.lstChildVisualIndex.Remove(visual.sVisualIndex);
			}
			visual.sParentVisualIndex = 0;
		}
	}

	/// <summary>
	/// Parents the child's transform under the named socket and zeroes its local position, rotation
	/// and scale so it sits exactly on the socket. It then registers the link. It returns false
	/// with nothing changed when either visual is missing or the socket is absent.
	/// </summary>
	public bool Attach(short sVisualIndexParent, short sVisualIndexChild, string strBipName)
	{
		CVisual visual = this.GetVisual(sVisualIndexParent);
		if (visual == null)
		{
			return false;
		}
		CVisual visual2 = this.GetVisual(sVisualIndexChild);
		if (visual2 == null)
		{
			return false;
		}
		if (visual.dicBipSocket.ContainsKey(strBipName))
		{
			visual2.pTransform.parent = visual.dicBipSocket[strBipName];
			visual2.pTransform.localPosition = Vector3.zero;
			visual2.pTransform.localRotation = Quaternion.identity;
			visual2.pTransform.localScale = Vector3.one;
			this.AddChild(sVisualIndexParent, sVisualIndexChild);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Unparents at the transform level, where Unity keeps the world position, and clears the
	/// parent link.
	/// </summary>
	public bool Detach(short sVisualIndexChild)
	{
		CVisual visual = this.GetVisual(sVisualIndexChild);
		if (visual == null)
		{
			return false;
		}
		visual.pTransform.parent = null;
		this.RemoveChild(sVisualIndexChild);
		return true;
	}

	public Vector3 GetPositionBip(short sVisualIndex, string strBipName)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Vector3.zero;
		}
		if (this.m_pVisual.dicBipSocket != null && this.m_pVisual.dicBipSocket.ContainsKey(strBipName))
		{
			return this.m_pVisual.dicBipSocket[strBipName].position;
		}
		return Vector3.zero;
	}

	public void SetPositionBip(short sVisualIndex, string strBipName, Vector3 v3Position)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.dicBipSocket != null && this.m_pVisual.dicBipSocket.ContainsKey(strBipName))
		{
			this.m_pVisual.dicBipSocket[strBipName].position = v3Position;
		}
	}

	public Vector3 GetLocalPositionBip(short sVisualIndex, string strBipName)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Vector3.zero;
		}
		if (this.m_pVisual.dicBipSocket != null && this.m_pVisual.dicBipSocket.ContainsKey(strBipName))
		{
			return this.m_pVisual.dicBipSocket[strBipName].localPosition;
		}
		return Vector3.zero;
	}

	public void SetLocalPositionBip(short sVisualIndex, string strBipName, Vector3 v3Position)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.dicBipSocket != null && this.m_pVisual.dicBipSocket.ContainsKey(strBipName))
		{
			this.m_pVisual.dicBipSocket[strBipName].localPosition = v3Position;
		}
	}

	public Vector3 GetRotationBip(short sVisualIndex, string strBipName)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return Vector3.zero;
		}
		return Vector3.zero;
	}

	public Transform GetParent(short sVisualIndex)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return null;
		}
		return this.m_pVisual.pTransform.parent;
	}

	/// <summary>
	/// Does nothing when the visual has no projector.
	/// </summary>
	public void SetProjectorOthographicSize(short sVisualIndex, float fValue)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.pProjector == null)
		{
			return;
		}
		this.m_pVisual.pProjector.orthographicSize = fValue;
	}

	/// <summary>
	/// Enabling does not switch renderers on right away. It restores each saved trail time, stamps
	/// Time.time and queues the index for UpdateTrailRenderer. Disabling switches renderers off at
	/// once, zeroes their time and calls Clear to erase existing points. The zero stamp cancels any
	/// queued request.
	/// </summary>
	public void TrailRendererEnable(short sVisualIndex, bool bEnable)
	{
		if (!this.SetVisual(sVisualIndex))
		{
			return;
		}
		if (this.m_pVisual.lstTrailRenderer != null)
		{
			if (bEnable)
			{
				this.m_pVisual.fDelayRendererEnableTime = Time.time;
				this.AddTrailRendererEnable(this.m_pVisual.sVisualIndex);
			}
			else
			{
				this.m_pVisual.fDelayRendererEnableTime = 0f;
			}
			for (int i = 0; i < this.m_pVisual.lstTrailRenderer.Count; i++)
			{
				if (bEnable)
				{
					// The saved time is looked up by trail name, so dicTrailRenderer must hold
					// every trail in the list.
					this.m_pVisual.lstTrailRenderer[i].time = this.m_pVisual.dicTrailRenderer[this.m_pVisual.lstTrailRenderer[i].name].time;
				}
				else
				{
					this.m_pVisual.lstTrailRenderer[i].enabled = false;
					this.m_pVisual.lstTrailRenderer[i].time = 0f;
					this.m_pVisual.lstTrailRenderer[i].Clear();
				}
			}
		}
	}

	/// <summary>
	/// Appends without checking for duplicates. Extra copies are dropped by UpdateTrailRenderer
	/// once the first copy has been served and the stamp reset to 0.
	/// </summary>
	public void AddTrailRendererEnable(short sVisualIndex)
	{
		this.m_lstEnableTrail.Add(sVisualIndex);
	}

	/// <summary>
	/// Returns the counter's next candidate, which may already be taken or not yet issued.
	/// </summary>
	public short GetCurrentVisualIndex()
	{
		return this.m_sCount;
	}
}
