/*
 * Turns a pawn's live battle state into plain structs and moves them to and from a BytePacket for
 * peer-to-peer sync. PawnSnapshot.Capture reads the pawn, its rigidbodies, buffs, props and random
 * component. Write then emits the fields in a fixed order through the ExtensionMkII helpers, and
 * Read consumes them in the same order, so the two must always change together. Each optional
 * section is guarded by a bool written just before it. Buff, prop and pawn-event payloads are
 * polymorphic: only a type number travels, and the reader asks StaticBuffData, StaticPropData or
 * StaticPawnData for the matching empty struct to fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using P2p;

namespace P2p
{
	/// <summary>
	/// Value type: Read fills the instance it is called on, so calling it on a copy, such as a list
	/// element fetched by index, leaves the stored value untouched.
	/// </summary>
	public struct PawnSnapshot
	{
		public bool LeftOrRight;
		public int InstanceId;
		public bool IsBattleAlive;
		public PawnAliveSnapshot AliveSnapshot;
		public PawnBuffListSnapshot BuffList;
		/// <summary>
		/// Capture sets this flag from the same condition as HasPropList and HasRandomIndex. Each
		/// flag is still sent separately, and the reader only trusts the bit that precedes its own
		/// section.
		/// </summary>
		public bool IsBattleAliveOrDead;
		public PawnWeaponSnapshot Weapon;
		public bool HasPropList;
		public PawnPropListSnapshot PropList;
		public bool HasRandomIndex;
		public int RandomIndex;

		/// <summary>
		/// Reads everything straight from the live pawn. A pawn that is neither alive nor dead
		/// yields only LeftOrRight, InstanceId and four false flags.
		/// </summary>
		public static PawnSnapshot Capture(garterexPawn pawn)
		{
			var snapshot = default(PawnSnapshot);
			snapshot.LeftOrRight = pawn.LeftOrRight;
			snapshot.InstanceId = pawn.InstanceId;
			snapshot.IsBattleAlive = pawn.IsBattleAlive;
			// The alive-only block holds the counters, the inputs and the buff list. A dead pawn
			// skips it, so BuffList.BuffList stays null.
			if (snapshot.IsBattleAlive)
			{
				// 输入
				snapshot.AliveSnapshot.PendingWeaponJoystick = pawn.PendingWeaponJoystick;
				
				// 渲染
				snapshot.AliveSnapshot.WeaponRotateDir = pawn.WeaponRotateDir;
				// 逻辑
				snapshot.AliveSnapshot.Position = pawn.transform.position;
				// Velocity is the rigidbody's speed, while MoveVelocity is the movement
				// component's last value; both are captured and sent as separate fields.
				snapshot.AliveSnapshot.Velocity = pawn.Rigidbody.velocity;
				snapshot.AliveSnapshot.MoveVelocity = pawn.MovementProperty.LastVelocity;
				snapshot.AliveSnapshot.HP = pawn.CurrentHp;
				snapshot.AliveSnapshot.Shield = pawn.CurrentShield;
				snapshot.AliveSnapshot.ST = pawn.CurrentSt;
				snapshot.AliveSnapshot.ULT = pawn.CurrentUlt;
				snapshot.AliveSnapshot.MP = pawn.CurrentMp;
				snapshot.AliveSnapshot.TongQian = pawn.CurrentTongQian;
				snapshot.AliveSnapshot.StState = pawn.CurrentStState;
				snapshot.AliveSnapshot.IsWorking = pawn.IsWorking;
				snapshot.AliveSnapshot.SkillCDTimer = pawn.Skill0.CdFrameTimer;
				
				// A new list is built on each capture, so the snapshot shares no storage with the
				// pawn's buff dictionary. Elements follow the dictionary's enumeration order.
				snapshot.BuffList.BuffList = new List<BuffSnapshot>();
				foreach (var kvp in pawn.BuffComp.BuffDic)
				{
					var buffSnapshot = default(BuffSnapshot);
					// Only the numeric buff type and its sync data are kept; the dictionary key is
					// dropped, unlike props, where the key becomes the ID.
					buffSnapshot.Type = (int)kvp.Value.BuffTypeId;
					buffSnapshot.Data = kvp.Value.GetSyncData();
					snapshot.BuffList.BuffList.Add(buffSnapshot);
				}
			}

			// Weapon state is captured for dead pawns as well as living ones.
			snapshot.IsBattleAliveOrDead = pawn.IsBattleAlive || pawn.IsBattleDead;
			if (snapshot.IsBattleAliveOrDead)
			{
				// 武器的
				var weaponT = pawn.Weapon.transform;
				snapshot.Weapon.Position = weaponT.position;
				// Only the z euler angle is kept, which Unity reports in degrees, so the weapon is
				// treated as a flat 2D rotation.
				snapshot.Weapon.Rotation = weaponT.eulerAngles.z;
				snapshot.Weapon.Velocity = pawn.Weapon.Rigidbody.velocity;
				snapshot.Weapon.AngularVelocity = pawn.Weapon.Rigidbody.angularVelocity;
				snapshot.Weapon.FaceLeftOrRight = pawn.Weapon.FaceLeftOrRight;
				snapshot.Weapon.MoveVelocity = pawn.WeaponMovementProperty.LastVelocity; // 速度
			}

			snapshot.HasPropList = pawn.IsBattleAlive || pawn.IsBattleDead;
			if (snapshot.HasPropList)
			{
				snapshot.PropList.PropList = new List<PropSnapshot>();
				foreach (var kvp in pawn.PropComp.PropDic)
				{
					var propSnapshot = default(PropSnapshot);
					// The PropDic key travels as the prop's ID and is read back by
					// PropSnapshot.ReadSerialized.
					propSnapshot.ID = kvp.Key;
					propSnapshot.Type = (int)kvp.Value.PropTypeId;
					propSnapshot.Data = kvp.Value.GetSyncData();
					snapshot.PropList.PropList.Add(propSnapshot);
				}
			}

			snapshot.HasRandomIndex = pawn.IsBattleAlive || pawn.IsBattleDead;
			if (snapshot.HasRandomIndex)
			{
				snapshot.RandomIndex = pawn.RandomComp.Index;
			}

			return snapshot;
		}

		/// <summary>
		/// Mirrors Write field for field. Example: a dead pawn reads as LeftOrRight, InstanceId,
		/// false, then true plus the weapon block, true plus the prop list, and true plus the
		/// random index.
		/// </summary>
		public void Read(BytePacket packet)
		{
			LeftOrRight = packet.ReadBool();
			InstanceId = P2p.ExtensionMkII.GetInt(packet);
			IsBattleAlive = packet.ReadBool();
			if (IsBattleAlive)
			{
				AliveSnapshot.ReadSerialized(packet);
				BuffList.ReadSerialized(packet);
			}

			IsBattleAliveOrDead = packet.ReadBool();
			if (IsBattleAliveOrDead)
			{
				Weapon.ReadSerialized(packet);
			}

			HasPropList = packet.ReadBool();
			if (HasPropList)
			{
				PropList.ReadSerialized(packet);
			}
			
			HasRandomIndex = packet.ReadBool();
			if (HasRandomIndex)
			{
				// Uses the one-byte helper, so RandomComp.Index must stay within the range
				// AddIntOneByte can carry.
				RandomIndex = P2p.ExtensionMkII.GetIntOneByte(packet);
			}
		}

		/// <summary>
		/// Each presence flag is written even when false, so the reader always knows whether to
		/// read the section that follows. Any reordering here must be repeated in Read.
		/// </summary>
		public void Write(BytePacket packet)
		{
			packet.Write(LeftOrRight);
			P2p.ExtensionMkII.AddInt(packet, InstanceId);
			packet.Write(IsBattleAlive);
			if (IsBattleAlive)
			{
				AliveSnapshot.WriteSerialized(packet);
				BuffList.WriteSerialized(packet);
			}
			
			packet.Write(IsBattleAliveOrDead);
			if (IsBattleAliveOrDead)
			{
				Weapon.WriteSerialized(packet);
			}

			packet.Write(HasPropList);
			if (HasPropList)
			{
				PropList.WriteSerialized(packet);
			}
			
			packet.Write(HasRandomIndex);
			if (HasRandomIndex)
			{
				P2p.ExtensionMkII.AddIntOneByte(packet, RandomIndex);
			}
		}
	}

	/// <summary>
	/// Alive-only pawn state, written as one fixed-order block with no flags inside it.
	/// </summary>
	public struct PawnAliveSnapshot
	{
		public int WeaponRotateDir;
		public Vector2 PendingWeaponJoystick;
		public Vector2 Position;
		public Vector2 Velocity;
		public Vector2 MoveVelocity; // 逻辑速度
		public int HP, Shield, ST, ULT, MP, TongQian;
		public garterexPawn.StState StState;
		public bool IsWorking;
		public int SkillCDTimer;
		
		/// <summary>
		/// Reads in exactly the order WriteSerialized writes, and each field uses the Get helper
		/// paired with its Add counterpart. For example, Position uses ReadVector2InFP while both
		/// velocities use ReadFPVector2.
		/// </summary>
		public void ReadSerialized(BytePacket packet)
		{
			WeaponRotateDir = P2p.ExtensionMkII.GetSignedIntOneByte(packet);
			PendingWeaponJoystick = P2p.ExtensionMkII.ReadDirectionInFP(packet);
			Position = P2p.ExtensionMkII.ReadVector2InFP(packet);
			Velocity = P2p.ExtensionMkII.ReadFPVector2(packet);
			MoveVelocity = P2p.ExtensionMkII.ReadFPVector2(packet);
			HP = P2p.ExtensionMkII.GetSignedVariableFP(packet);
			Shield = P2p.ExtensionMkII.GetSignedVariableFP(packet);
			ST = P2p.ExtensionMkII.GetSignedVariableFP(packet);
			ULT = P2p.ExtensionMkII.GetSignedVariableFP(packet);
			MP = P2p.ExtensionMkII.GetSignedVariableFP(packet);
			TongQian = P2p.ExtensionMkII.GetSignedVariableFP(packet);
			StState = P2p.ExtensionMkII.GetStState(packet);
			IsWorking = packet.ReadBool();
			SkillCDTimer = P2p.ExtensionMkII.GetIntTwoByteBestDefault0(packet);
		}

		public void WriteSerialized(BytePacket packet)
		{
			P2p.ExtensionMkII.AddSignedIntOneByte(packet, WeaponRotateDir);
			P2p.ExtensionMkII.AddDirectionInFP(packet, PendingWeaponJoystick);
			P2p.ExtensionMkII.AddVector2InFP(packet, Position);
			P2p.ExtensionMkII.AddFPVector2(packet, Velocity);
			P2p.ExtensionMkII.AddFPVector2(packet, MoveVelocity);
			P2p.ExtensionMkII.AddSignedVariableFP(packet, HP);
			P2p.ExtensionMkII.AddSignedVariableFP(packet, Shield);
			P2p.ExtensionMkII.AddSignedVariableFP(packet, ST);
			P2p.ExtensionMkII.AddSignedVariableFP(packet, ULT);
			P2p.ExtensionMkII.AddSignedVariableFP(packet, MP);
			P2p.ExtensionMkII.AddSignedVariableFP(packet, TongQian);
			P2p.ExtensionMkII.AddStState(packet, StState);
			packet.Write(IsWorking);
			P2p.ExtensionMkII.AddIntTwoByteBestDefault0(packet, SkillCDTimer);
		}
	}

	/// <summary>
	/// Weapon state, sent for alive and dead pawns alike.
	/// </summary>
	public struct PawnWeaponSnapshot
	{
		public Vector2 Position;
		public float Rotation;
		public Vector2 Velocity;
		public float AngularVelocity;
		public bool FaceLeftOrRight;
		public Vector2 MoveVelocity;

		public void ReadSerialized(BytePacket packet)
		{
			Position = P2p.ExtensionMkII.ReadVector2InFP(packet);
			// Rotation and AngularVelocity use different float helpers. Changing the helper on one
			// side only would misalign every later field.
			Rotation = P2p.ExtensionMkII.GetFloatNormalization(packet);
			Velocity = P2p.ExtensionMkII.ReadFPVector2(packet);
			AngularVelocity = P2p.ExtensionMkII.GetFloatiFix16Flat(packet);
			FaceLeftOrRight = packet.ReadBool();
			MoveVelocity = P2p.ExtensionMkII.ReadFPVector2(packet);
		}

		public void WriteSerialized(BytePacket packet)
		{
			P2p.ExtensionMkII.AddVector2InFP(packet, Position);
			P2p.ExtensionMkII.AddFloatNormalization(packet, Rotation);
			P2p.ExtensionMkII.AddFPVector2(packet, Velocity);
			P2p.ExtensionMkII.AddFloatiFix16Flat(packet, AngularVelocity);
			packet.Write(FaceLeftOrRight);
			P2p.ExtensionMkII.AddFPVector2(packet, MoveVelocity);
		}
	}

	// buffList:
	// buff.GetSyncData
	// pawn.BuffComp.BuffDic 是buff列表
	public struct PawnBuffListSnapshot
	{
		/// <summary>
		/// Stays null until Capture or ReadSerialized sets it. WriteSerialized uses it
		/// unconditionally, which is why PawnSnapshot only calls it when IsBattleAlive is true.
		/// </summary>
		public List<BuffSnapshot> BuffList;
		
		public void ReadSerialized(BytePacket packet)
		{
			// The element count precedes the elements. A count of 0 yields an empty list, not
			// null.
			var count = P2p.ExtensionMkII.GetCount(packet);
			var list = new List<BuffSnapshot>();
			for (var i = 0; i < count; ++i)
			{
				var element = default(BuffSnapshot);
				element.ReadSerialized(packet);
				list.Add(element);
			}
			this.BuffList = list;
		}

		public void WriteSerialized(BytePacket packet)
		{
			P2p.ExtensionMkII.AddCount(packet, BuffList.Count);
			for (var i = 0; i < BuffList.Count; ++i)
			{
				BuffList[i].WriteSerialized(packet);
			}
		}
	}
	
	/// <summary>
	/// A buff type plus an optional payload. No length is sent, so the payload's byte size follows
	/// from the type alone.
	/// </summary>
	public struct BuffSnapshot
	{
		public int Type;
		public ISnapshotCustomData Data;

		// 根据type、custom的类型，现场取得
		public void ReadSerialized(BytePacket packet)
		{
			Type = P2p.ExtensionMkII.GetIntTwoByte(packet);
			// Assigning the default struct to the interface boxes it, so ReadFrom fills the boxed
			// copy held by Data. Example: Kick gets a Kick SyncDataStruct and reads its bytes,
			// while Burning gets null and nothing more is read.
			Data = StaticBuffData.GetSyncData((BuffType)Type);
			if (Data != null)
			{
				Data.ReadFrom(packet);
			}
		}

		// 自己知道type
		public void WriteSerialized(BytePacket packet)
		{
			P2p.ExtensionMkII.AddIntTwoByte(packet, Type);
			// Data must be non-null for exactly the types where StaticBuffData.GetSyncData returns
			// a struct; otherwise writer and reader handle different byte counts.
			if (Data != null)
			{
				Data.WriteTo(packet);
			}
		}
	}
	
	// prop, 仿照buff
	public struct PawnPropListSnapshot
	{
		public List<PropSnapshot> PropList;
		
		public void ReadSerialized(BytePacket packet)
		{
			var count = P2p.ExtensionMkII.GetCount(packet);
			var list = new List<PropSnapshot>();
			for (var i = 0; i < count; ++i)
			{
				var element = default(PropSnapshot);
				element.ReadSerialized(packet);
				list.Add(element);
			}
			PropList = list;
		}

		public void WriteSerialized(BytePacket packet)
		{
			P2p.ExtensionMkII.AddCount(packet, PropList.Count);
			for (var i = 0; i < PropList.Count; ++i)
			{
				PropList[i].WriteSerialized(packet);
			}
		}
	}

	/// <summary>
	/// Like BuffSnapshot, but it also carries the prop ID and writes the type with the
	/// one-or-two-byte helper.
	/// </summary>
	public struct PropSnapshot
	{
		public int ID;
		public int Type;
		public ISnapshotCustomData Data;

		// 根据type、custom的类型，现场取得
		public void ReadSerialized(BytePacket packet)
		{
			ID = P2p.ExtensionMkII.GetCompactPositive(packet);
			Type = P2p.ExtensionMkII.GetOneByteOrTwoByte(packet);
			// The payload shape comes from StaticPropData.GetSyncData; a null result means only ID
			// and Type are on the wire.
			Data = StaticPropData.GetSyncData((PropType)Type);
			if (Data != null)
			{
				Data.ReadFrom(packet);
			}
		}

		// 自己知道type
		public void WriteSerialized(BytePacket packet)
		{
			P2p.ExtensionMkII.AddCompactPositive(packet, ID);
			P2p.ExtensionMkII.AddOneByteOrTwoByte(packet, Type);
			if (Data != null)
			{
				Data.WriteTo(packet);
			}
		}
	}

	/// <summary>
	/// Maps BuffType values to the buff class, its conflict rule and the payload structs used by
	/// the buff and event serializers.
	/// </summary>
	public static class StaticBuffData
	{
		/// <summary>
		/// GetBuffClassType indexes this array by (int)BuffType, so the entry order must match the
		/// enum's numeric values with no gaps. A new buff class must be inserted at its enum
		/// value's position.
		/// </summary>
		private static readonly Type[] types =
		{
			typeof (garterexBuff_BornEffect),
			typeof (garterexBuff_Bow),
			typeof (garterexBuff_BowAdvance),
			typeof (garterexBuff_BoyHelp),
			typeof (garterexBuff_Burning),
			typeof (garterexBuff_Damage),
			typeof (garterexBuff_DiceGacha),
			typeof (garterexBuff_FengStab0),
			typeof (garterexBuff_FengStab1),
			typeof (garterexBuff_FengStabAdvance),
			typeof (garterexBuff_FixSpeed),
			typeof (garterexBuff_FliesAdvance),
			typeof (garterexBuff_GhostBack),
			typeof (garterexBuff_GhostCounter),
			typeof (garterexBuff_GhostPawn),
			typeof (garterexBuff_GhostPawnAdvance),
			typeof (garterexBuff_GuanDaoAdvance),
			typeof (garterexBuff_GuanDaoJet),
			typeof (garterexBuff_Half),
			typeof (garterexBuff_Hitback),
			typeof (garterexBuff_IgnoreInput),
			typeof (garterexBuff_IgnoreWeaponBigHurt),
			typeof (garterexBuff_JellyFishAura),
			typeof (garterexBuff_JellyFishJet),
			typeof (garterexBuff_Jian),
			typeof (garterexBuff_Kick),
			typeof (garterexBuff_LeiHouChild),
			typeof (garterexBuff_PoisonGreen),
			typeof (garterexBuff_PoisonRed),
			typeof (garterexBuff_PoLunAdvance),
			typeof (garterexBuff_PoLunSpin),
			typeof (garterexBuff_QKYZ),
			typeof (garterexBuff_Rising),
			typeof (garterexBuff_Shock),
			typeof (garterexBuff_Stab0),
			typeof (garterexBuff_Stab1),
			typeof (garterexBuff_Swim),
		};

		/// <summary>
		/// Memo of GetConflictSolution results, filled lazily and never cleared.
		/// </summary>
		private static readonly Dictionary<BuffType, garterexBuff.ConflictSolution> cache =
			new Dictionary<BuffType, garterexBuff.ConflictSolution>();

		/// <summary>
		/// Returns the payload read after an AddBuff event. Only Damage, DiceGacha, FixSpeed,
		/// GhostPawn and Hitback carry one; the other listed types return null, and an unlisted
		/// value logs an error and also returns null.
		/// </summary>
		public static ISnapshotCustomData GetCreateDataStruct(BuffType type)
		{
			ISnapshotCustomData ret = null;
			switch (type)
			{
				case BuffType.Damage:
					ret = default(garterexBuff_Damage.CreateDataStruct);
					break;
				case BuffType.DiceGacha:
					ret = default(garterexBuff_DiceGacha.CreateDataStruct);
					break;
				case BuffType.FixSpeed:
					ret = default(garterexBuff_FixSpeed.CreateDataStruct);
					break;
				case BuffType.GhostPawn:
					ret = default(garterexBuff_GhostPawn.CreateDataStruct);
					break;
				case BuffType.Hitback:
					ret = default(garterexBuff_Hitback.CreateDataStruct);
					break;
				case BuffType.BornEffect:
				case BuffType.Bow:
				case BuffType.BowAdvance:
				case BuffType.BoyHelp:
				case BuffType.Burning:
				case BuffType.FengStab0:
				case BuffType.FengStab1:
				case BuffType.FengStabAdvance:
				case BuffType.FliesAdvance:
				case BuffType.GhostBack:
				case BuffType.GhostCounter:
				case BuffType.GhostPawnAdvance:
				case BuffType.GuanDaoAdvance:
				case BuffType.GuanDaoJet:
				case BuffType.Half:
				case BuffType.IgnoreInput:
				case BuffType.IgnoreWeaponBigHurt:
				case BuffType.JellyFishAura:
				case BuffType.JellyFishJet:
				case BuffType.Jian:
				case BuffType.Kick:
				case BuffType.LeiHouChild:
				case BuffType.PoisonGreen:
				case BuffType.PoisonRed:
				case BuffType.PoLunAdvance:
				case BuffType.PoLunSpin:
				case BuffType.QKYZ:
				case BuffType.Rising:
				case BuffType.Shock:
				case BuffType.Stab0:
				case BuffType.Stab1:
				case BuffType.Swim:
					break;
				default:
					Debug.LogError("impossible!");
					break;
			}
			return ret;
		}

		/// <summary>
		/// Returns a fresh default struct, boxed as the interface, for the types in the first
		/// group. The long fall-through list returns null, and a buff type missing from both lists
		/// logs an error and returns null.
		/// </summary>
		public static ISnapshotCustomData GetSyncData(BuffType type)
		{
			ISnapshotCustomData ret = null;
			switch (type)
			{
				case BuffType.Bow:
					ret = default(garterexBuff_Bow.SyncDataStruct);
					break;
				case BuffType.BowAdvance:
					ret = default(garterexBuff_BowAdvance.SyncDataStruct);
					break;
				case BuffType.FengStabAdvance:
					ret = default(garterexBuff_FengStabAdvance.SyncDataStruct);
					break;
				case BuffType.FliesAdvance:
					ret = default(garterexBuff_FliesAdvance.SyncDataStruct);
					break;
				case BuffType.GuanDaoAdvance:
					ret = default(garterexBuff_GuanDaoAdvance.SyncDataStruct);
					break;
				case BuffType.GuanDaoJet:
					ret = default(garterexBuff_GuanDaoJet.SyncDataStruct);
					break;
				case BuffType.Half:
					ret = default(garterexBuff_Half.SyncDataStruct);
					break;
				case BuffType.JellyFishAura:
					ret = default(garterexBuff_JellyFishAura.SyncDataStruct);
					break;
				case BuffType.Kick:
					ret = default(garterexBuff_Kick.SyncDataStruct);
					break;
				case BuffType.PoLunAdvance:
					ret = default(garterexBuff_PoLunAdvance.SyncDataStruct);
					break;
				case BuffType.PoLunSpin:
					ret = default(garterexBuff_PoLunSpin.SyncDataStruct);
					break;
				case BuffType.BornEffect:
				case BuffType.BoyHelp:
				case BuffType.Burning:
				case BuffType.Damage:
				case BuffType.DiceGacha:
				case BuffType.FengStab0:
				case BuffType.FengStab1:
				case BuffType.FixSpeed:
				case BuffType.GhostBack:
				case BuffType.GhostCounter:
				case BuffType.GhostPawn:
				case BuffType.GhostPawnAdvance:
				case BuffType.Hitback:
				case BuffType.IgnoreInput:
				case BuffType.IgnoreWeaponBigHurt:
				case BuffType.JellyFishJet:
				case BuffType.Jian:
				case BuffType.LeiHouChild:
				case BuffType.PoisonGreen:
				case BuffType.PoisonRed:
				case BuffType.QKYZ:
				case BuffType.Rising:
				case BuffType.Shock:
				case BuffType.Stab0:
				case BuffType.Stab1:
				case BuffType.Swim:
					break;
				default:
					Debug.LogError("impossible!");
					break;
			}
			return ret;
		}

		public static Type GetBuffClassType(BuffType type)
		{
			// A value past the array's end throws IndexOutOfRangeException.
			return types[(int)type];
		}

		/// <summary>
		/// The result comes from the buff class's ConflictSolutionAttribute, found by reflection
		/// once per type and served from the cache afterwards.
		/// </summary>
		public static garterexBuff.ConflictSolution GetConflictSolution(BuffType type)
		{
			// 看看缓存
			garterexBuff.ConflictSolution ret;
			if (cache.TryGetValue(type, out ret))
			{
				return ret;
			}

			// ReplaceExist is the default when the class has no ConflictSolutionAttribute.
			// Inherited attributes count, because the flag passed is true, and the first matching
			// attribute wins.
			ret = garterexBuff.ConflictSolution.ReplaceExist;
			// ReSharper disable once LoopCanBeConvertedToQuery
			foreach (var attrib in GetBuffClassType(type).GetCustomAttributes(true))
			{
				var buffAttrib = attrib as ConflictSolutionAttribute;
				if (buffAttrib != null)
				{
					ret = buffAttrib.ConflictSolution;
					break;
				}
			}
			cache.Add(type, ret);
			return ret;
		}
	}
	
	/// <summary>
	/// Chooses the payload struct for each pawn event type.
	/// </summary>
	public static class StaticPawnData
	{
		/// <summary>
		/// Several events share a shape. SmallHurt, ContinuousHurt, BigHurtMoment, StepDownMoment
		/// and BigHurt carry ValueChangeDirected, while SilentHurt, Heal, StReduction and
		/// TongQianChange carry a plain ValueChange. DieMoment, HitDownMoment, ActionUltMoment and
		/// ActionSa carry nothing and return null.
		/// </summary>
		public static ISnapshotCustomData GetSyncData(PawnEventType eventType)
		{
			ISnapshotCustomData ret = null;
			switch (eventType)
			{
				case PawnEventType.Bounce:
					ret = default(PositionDirectionCustomData);
					break;
				case PawnEventType.WeaponContact:
					ret = default(WeaponContactCustomData);
					break;
				case PawnEventType.SmallHurt:
					ret = default(ValueChangeDirected);
					break;
				case PawnEventType.SilentHurt:
					ret = default(ValueChange);
					break;
				case PawnEventType.ContinuousHurt:
					ret = default(ValueChangeDirected);
					break;
				case PawnEventType.Heal:
					ret = default(ValueChange);
					break;
				case PawnEventType.StReduction:
					ret = default(ValueChange);
					break;
				case PawnEventType.TongQianChange:
					ret = default(ValueChange);
					break;
				case PawnEventType.BigHurtMoment:
					ret = default(ValueChangeDirected);
					break;
				case PawnEventType.StepDownMoment:
					ret = default(ValueChangeDirected);
					break;
				case PawnEventType.AddBuff:
					ret = default(AddBuffData);
					break;
				case PawnEventType.RemoveBuff:
					ret = default(RemoveBuffData);
					break;
				case PawnEventType.CreateProp:
					ret = default(CreatePropData);
					break;
				case PawnEventType.DestroyProp:
					ret = default(DestroyPropData);
					break;
				case PawnEventType.ChangeProp:
					ret = default(ChangePropData);
					break;
				case PawnEventType.BigHurt:
			ret = default(ValueChangeDirected);
			break;
				default:
					// Any event type not named in a case throws, so a new PawnEventType needs a
					// case here.
					throw new ArgumentOutOfRangeException("eventType", eventType, null);
				case PawnEventType.DieMoment:
				case PawnEventType.HitDownMoment:
				case PawnEventType.ActionUltMoment:
				case PawnEventType.ActionSa:
					break;
			}
			return ret;
		}
	}
	
	/// <summary>
	/// Sends a position and a velocity; the velocity goes through the direction helper rather than
	/// the vector helper used for Position.
	/// </summary>
	public struct PositionDirectionCustomData : ISnapshotCustomData
	{
		public Vector2 Position;
		public Vector2 Velocity;

		public void ReadFrom(BytePacket packet)
		{
			Position = P2p.ExtensionMkII.ReadVector2InFP(packet);
			Velocity = P2p.ExtensionMkII.ReadDirectionInFP(packet);
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddVector2InFP(packet, Position);
			P2p.ExtensionMkII.AddDirectionInFP(packet, Velocity);
		}
	}
	
	public struct WeaponContactCustomData : ISnapshotCustomData
	{
		public int pawnId;
		public int weaponType;
		public Vector2 Position;
		public Vector2 Velocity;

		public void ReadFrom(BytePacket packet)
		{
			// Both ids use the one-byte helper, so they must stay within its range.
			pawnId = P2p.ExtensionMkII.GetIntOneByteBestDefault0(packet);
			weaponType = P2p.ExtensionMkII.GetIntOneByteBestDefault0(packet);
			Position = P2p.ExtensionMkII.ReadVector2InFP(packet);
			Velocity = P2p.ExtensionMkII.ReadDirectionInFP(packet);
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddIntOneByteBestDefault0(packet, pawnId);
			P2p.ExtensionMkII.AddIntOneByteBestDefault0(packet, weaponType);
			P2p.ExtensionMkII.AddVector2InFP(packet, Position);
			P2p.ExtensionMkII.AddDirectionInFP(packet, Velocity);
		}
	}
	
	/// <summary>
	/// A single signed value, encoded with the same helper as pawn counters such as HP.
	/// </summary>
	public struct ValueChange : ISnapshotCustomData
	{
		public int Value;

		public void ReadFrom(BytePacket packet)
		{
			Value = P2p.ExtensionMkII.GetSignedVariableFP(packet);
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddSignedVariableFP(packet, Value);
		}
	}
	
	public struct ValueChangeDirected : ISnapshotCustomData
	{
		public int Value;
		public Vector2 Position;
		public Vector2 Velocity;

		public void ReadFrom(BytePacket packet)
		{
			Value = P2p.ExtensionMkII.GetSignedVariableFP(packet);
			Position = P2p.ExtensionMkII.ReadVector2InFP(packet);
			Velocity = P2p.ExtensionMkII.ReadDirectionInFP(packet);
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddSignedVariableFP(packet, Value);
			P2p.ExtensionMkII.AddVector2InFP(packet, Position);
			P2p.ExtensionMkII.AddDirectionInFP(packet, Velocity);
		}
	}
	
	/// <summary>
	/// Type and source come first so the reader can pick the payload struct before reading on.
	/// Example: type Damage is followed by a Damage CreateDataStruct, and type Bow by nothing.
	/// </summary>
	public struct AddBuffData : ISnapshotCustomData
	{
		public int type;
		public int SourceInstanceID;
		public ISnapshotCustomData syncData;

		public void ReadFrom(BytePacket packet)
		{
			type = P2p.ExtensionMkII.GetIntTwoByte(packet);
			SourceInstanceID = P2p.ExtensionMkII.GetVariableInt(packet);
			// Uses GetCreateDataStruct, not GetSyncData, because creation payloads and
			// per-snapshot payloads are different structs.
			syncData = StaticBuffData.GetCreateDataStruct((BuffType)type);
			if (syncData != null)
			{
				syncData.ReadFrom(packet);
			}
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddIntTwoByte(packet, type);
			P2p.ExtensionMkII.AddVariableInt(packet, SourceInstanceID);
			if (syncData != null)
			{
				syncData.WriteTo(packet);
			}
		}
	}
	
	/// <summary>
	/// Only the buff type is sent, with no instance id.
	/// </summary>
	public struct RemoveBuffData : ISnapshotCustomData
	{
		public int type;

		public void ReadFrom(BytePacket packet)
		{
			type = P2p.ExtensionMkII.GetIntTwoByte(packet);
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddIntTwoByte(packet, type);
		}
	}
	
	/// <summary>
	/// The header order is type, ID, position, height. The creation payload from
	/// StaticPropData.GetCreateData follows only when that lookup returns non-null.
	/// </summary>
	public struct CreatePropData : ISnapshotCustomData
	{
		public int type;
		public int propId;
		public Vector2 pos;
		public float height;
		public ISnapshotCustomData syncData;

		public void ReadFrom(BytePacket packet)
		{
			type = P2p.ExtensionMkII.GetOneByteOrTwoByte(packet);
			propId = P2p.ExtensionMkII.GetCompactPositive(packet);
			pos = P2p.ExtensionMkII.ReadVector2InFP(packet);
			// Height uses the same float helper as weapon rotation.
			height = P2p.ExtensionMkII.GetFloatNormalization(packet);
			syncData = StaticPropData.GetCreateData((PropType)type);
			if (syncData != null)
			{
				syncData.ReadFrom(packet);
			}
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddOneByteOrTwoByte(packet, type);
			P2p.ExtensionMkII.AddCompactPositive(packet, propId);
			P2p.ExtensionMkII.AddVector2InFP(packet, pos);
			P2p.ExtensionMkII.AddFloatNormalization(packet, height);
			if (syncData != null)
			{
				syncData.WriteTo(packet);
			}
		}
	}
	
	/// <summary>
	/// Identifies the prop by ID alone, with the same compact helper as PropSnapshot.ID.
	/// </summary>
	public struct DestroyPropData : ISnapshotCustomData
	{
		public int id;

		public void ReadFrom(BytePacket packet)
		{
			id = P2p.ExtensionMkII.GetCompactPositive(packet);
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddCompactPositive(packet, id);
		}
	}
	
	/// <summary>
	/// Uses the same header as CreatePropData minus position and height. The payload is chosen by
	/// StaticPropData.GetChangeData.
	/// </summary>
	public struct ChangePropData : ISnapshotCustomData
	{
		public int type;
		public int propId;
		public ISnapshotCustomData syncData;

		public void ReadFrom(BytePacket packet)
		{
			type = P2p.ExtensionMkII.GetOneByteOrTwoByte(packet);
			propId = P2p.ExtensionMkII.GetCompactPositive(packet);
			syncData = StaticPropData.GetChangeData((PropType)type);
			if (syncData != null)
			{
				syncData.ReadFrom(packet);
			}
		}

		public void WriteTo(BytePacket packet)
		{
			P2p.ExtensionMkII.AddOneByteOrTwoByte(packet, type);
			P2p.ExtensionMkII.AddCompactPositive(packet, propId);
			if (syncData != null)
			{
				syncData.WriteTo(packet);
			}
		}
	}
}
