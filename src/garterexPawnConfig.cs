/*
 * Editor asset holding a pawn's tuning. Apply copies these values into the pawn and its numerical
 * component, and gives the pawn its own skill instances.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "FtgPawnConfig", menuName = "PawnConfig")]
public class garterexPawnConfig : ScriptableObject
{
	[Header("Hp")]
	public int MaxHp = 10000;

	[Header("Mp")]
	public int[] MpTiers = new int[]
	{
		5000,
		5000
	};

	[Header("Infinite Mp")]
	public bool InfiniteMp;

	/// <summary>
	/// Because this field is NonSerialized, MaxUlt is not saved with the asset and stays at 10000.
	/// </summary>
	[Header("Ult")]
	[NonSerialized]
	public int MaxUlt = 10000;

	[Header("St")]
	public int MaxSt = 10000;

	[Header("Infinite St")]
	public bool InfiniteSt;

	[Header("Weapon")]
	public GameObject WeaponPrefab;

	[Header("Skill")]
	public garterexSkill Skill0;

	public garterexSkill Skill1;

	[Header("Camera")]
	public bool UseFixPosForCamera;

	[Header("Dead")]
	public bool NoStuffAfterDead;

	[Header("Ai")]
	public TextAsset BtAsset;

	public void Apply(garterexPawn pawn)
	{
		pawn.NumericalComp.MaxHp = this.MaxHp;
		// The array is assigned by reference, so the pawn shares this asset's MpTiers array.
		pawn.NumericalComp.MpTiers = this.MpTiers;
		pawn.NumericalComp.InfiniteMp = this.InfiniteMp;
		pawn.NumericalComp.MaxUlt = this.MaxUlt;
		pawn.NumericalComp.MaxSt = this.MaxSt;
		pawn.NumericalComp.InfiniteSt = this.InfiniteSt;
		pawn.UseFixPosForCamera = this.UseFixPosForCamera;
		pawn.NoStuffAfterDead = this.NoStuffAfterDead;
		pawn.WeaponPrefab = this.WeaponPrefab;
		// The skills are cloned so that any runtime changes stay on the pawn's copy and leave the
		// asset unchanged; when Skill1 is unset, the pawn's existing Skill1 is kept.
		pawn.Skill0 = UnityEngine.Object.Instantiate<garterexSkill>(this.Skill0);
		if (this.Skill1)
		{
			pawn.Skill1 = UnityEngine.Object.Instantiate<garterexSkill>(this.Skill1);
		}
	}
}
