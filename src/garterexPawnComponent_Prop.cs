/*
 * Owns the props one pawn has spawned, keyed by instance id, and steps them through the general,
 * after-simulate and moment phases. The Request methods only build event data and send it as a
 * pawn event through garterexEventManager. CreateProp, DestroyProp and ChangeProp act on propDic
 * directly. propDic is changed only by CreateProp, DestroyProp and DestroyAll. Rewind pushes
 * snapshot data into props that already exist.
 */
using System.Collections.Generic;
using P2p;
using UnityEngine;

public class garterexPawnComponent_Prop : MonoBehaviour
{
	private readonly Dictionary<int, garterexProp> propDic = new Dictionary<int, garterexProp>();
	/// <summary>
	/// This list is a scratch buffer reused each step to collect the ids of props that asked to be
	/// destroyed.
	/// </summary>
	private readonly List<int> propsToDestroy = new List<int>();

	public Dictionary<int, garterexProp> PropDic
	{
		get
		{
			return this.propDic;
		}
	}

	private garterexPawn pawn;
	/// <summary>
	/// This holds the last id handed out. It is pre-incremented, so starting from 0 the first prop
	/// gets id 1; the public setter lets callers restore the counter.
	/// </summary>
	private int currentInstanceId;

	public int CurrentInstanceId
	{
		get
		{
			return this.currentInstanceId;
		}
		set
		{
			this.currentInstanceId = value;
		}
	}

	public void Init(garterexPawn owner)
	{
		this.pawn = owner;
	}

	public void GeneralForwardOnce()
	{
		this.propsToDestroy.Clear();
		foreach (KeyValuePair<int, garterexProp> current in this.propDic)
		{
			current.Value.GeneralForwardOnce();
		}
	}

	public void GeneralAfterSimulate()
	{
		this.propsToDestroy.Clear();
		foreach (KeyValuePair<int, garterexProp> current in this.propDic)
		{
			// A true return from a prop's GeneralAfterSimulate means it wants to be destroyed.
			if (current.Value.GeneralAfterSimulate())
			{
				this.propsToDestroy.Add(current.Key);
			}
		}
		// Ids are collected first and requested afterwards, so propDic is not enumerated while any
		// destroy request is being sent.
		foreach (int id in this.propsToDestroy)
		{
			this.RequestDestroyProp(id);
		}
	}

	public void MomentForwardOnce()
	{
		foreach (KeyValuePair<int, garterexProp> current in this.propDic)
		{
			current.Value.MomentForwardOnce();
		}
	}

	public void RequestCreateProp(PropType propType, Vector2 position, float angle, ISnapshotCustomData customData)
	{
		this.currentInstanceId++;
		CreatePropData createPropData = default(CreatePropData);
		createPropData.type = (int)propType;
		createPropData.propId = this.currentInstanceId;
		createPropData.pos = position;
		// The angle is carried in the height field of the event data.
		createPropData.height = angle;
		createPropData.syncData = customData;
		garterexEventManager.SendPawnEvent(this.pawn, PawnEventType.CreateProp, createPropData);
	}

	public garterexProp CreateProp(int propType, int instanceId, Vector2 position, float angle, ISnapshotCustomData customData)
	{
		// The prop is rotated about z by angle in degrees.
		garterexProp component = Object.Instantiate<GameObject>(garterexPrefabManager.Instance.GetPropPrefab(propType), position, Quaternion.Euler(0f, 0f, angle)).GetComponent<garterexProp>();
		component.Init(instanceId, propType, customData, this.pawn);
		// Dictionary.Add throws if the instance id is already present.
		this.propDic.Add(instanceId, component);
		garterexSimpleSkin[] componentsInChildren = component.GetComponentsInChildren<garterexSimpleSkin>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			garterexSimpleSkin skin = componentsInChildren[i];
			// Every skin inside the prop, including inactive ones, follows the owner pawn's
			// current skin index.
			skin.Set(this.pawn.Presentation.CurrentSkinIndex);
		}
		return component;
	}

	private void RequestDestroyProp(int instanceId)
	{
		DestroyPropData destroyPropData = default(DestroyPropData);
		destroyPropData.id = instanceId;
		garterexEventManager.SendPawnEvent(this.pawn, PawnEventType.DestroyProp, destroyPropData);
	}

	public void DestroyProp(int instanceId)
	{
		garterexProp prop;
		// Removal happens after prop.Destroy(); an unknown id only logs an error.
		if (this.propDic.TryGetValue(instanceId, out prop))
		{
			prop.Destroy();
			this.propDic.Remove(instanceId);
			return;
		}
		Debug.LogError("要 destroy 一个 prop， 但是找不到 : " + instanceId);
	}

	public void RequestChangeProp(int instanceId, int propType, ISnapshotCustomData customData)
	{
		ChangePropData changePropData = default(ChangePropData);
		changePropData.type = propType;
		changePropData.propId = instanceId;
		changePropData.syncData = customData;
		garterexEventManager.SendPawnEvent(this.pawn, PawnEventType.ChangeProp, changePropData);
	}

	public void ChangeProp(int instanceId, ISnapshotCustomData customData)
	{
		garterexProp prop;
		if (this.propDic.TryGetValue(instanceId, out prop))
		{
			prop.GetChange(customData);
			return;
		}
		Debug.LogError("要 change 一个 prop， 但是找不到 : " + instanceId);
	}

	public void Rewind(PawnPropListSnapshot snapshot)
	{
		// Snapshot entries with no matching live prop are logged and skipped, and live props
		// absent from the snapshot are left as they are.
		foreach (PropSnapshot current in snapshot.PropList)
		{
			garterexProp prop;
			if (this.propDic.TryGetValue(current.ID, out prop))
			{
				prop.Rewind(current.Data);
			}
			else
			{
				Debug.Log("找不到这个 instance id 的 prop " + current.ID);
			}
		}
	}

	public void DestroyAll()
	{
		foreach (KeyValuePair<int, garterexProp> current in this.propDic)
		{
			current.Value.Destroy();
		}
		this.propDic.Clear();
	}
}
