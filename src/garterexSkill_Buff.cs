/*
 * Adds a buff named by a string. OnEnter adds BuffName for LifeTime seconds, or 3600 s if
 * Permanent, and OnPawnBorn adds OnPawnBornBuffName for 3600 s. An empty name skips the add.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Skill/Buff", fileName = "FtgSkill_Buff")]
public class garterexSkill_Buff : garterexSkill
{
	public float LifeTime = 8f;
	public string BuffName;
	public string OnPawnBornBuffName = "";

	public bool Permanent;

	protected override void OnEnter()
	{
		if (this.BuffName != "")
		{
			this.PauseOrActive(this.BuffName, this.Permanent);
		}
	}

	public override void OnPawnBorn()
	{
		if (this.OnPawnBornBuffName != "")
		{
			this.PauseOrActive(this.OnPawnBornBuffName, true);
		}
	}

	private void PauseOrActive(string buffNameStr, bool _permanent)
	{
		// Parsing ignores case, so "poisonred" and "PoisonRed" name the same buff; an unknown name
		// only logs an error.
		if (Enum.TryParse(buffNameStr, true, out BuffType buffType))
		{
			this.Owner.AddBuff(buffType, _permanent ? 3600f : this.LifeTime, null);
			return;
		}
		Debug.LogError("pause error, name: " + base.name + " buff name: " + buffNameStr);
	}
}
