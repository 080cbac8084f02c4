/*
 * Gives a pawn reproducible random integers by filling a fixed table from the pawn's seed and
 * reading it cyclically through a settable index. GenerateRandomArr must run before Range.
 */
using System;
using UnityEngine;

public class garterexPawnComponent_Random : MonoBehaviour
{
	private int seed = -1;

	private garterexPawn pawn;

	private int[] randomArr;

	private int index;

	public static int RandomArrLength = 128;

	private const int RandomValueRange = 128;

	public void Init(garterexPawn owner)
	{
		pawn = owner;
	}

	public int Index
	{
		get
		{
			return this.index;
		}
	}

	public void GenerateRandomArr()
	{
		seed = this.pawn.Data.RandomSeed;
		randomArr = new int[RandomArrLength];
		System.Random random = new System.Random(this.seed);
		for (int i = 0; i < this.randomArr.Length; i++)
		{
			this.randomArr[i] = random.Next(0, RandomValueRange);
		}
	}

	public void SetIndex(int value)
	{
		index = value;
	}

	private int NextRandom()
	{
		this.index++;
		// The index is advanced before the read, so from index 0 the first value comes from slot
		// 1, and the index wraps at the table length.
		this.index %= this.randomArr.Length;
		return this.randomArr[this.index];
	}

	public int Range(int min, int max)
	{
		int next = NextRandom();
		int range = max - min;
		// The table values lie in [0, 128). For example, min 3, max 7 and a table value of 10 give
		// 10 % 4 = 2, so the result is 5.
		int offset = next % range;
		return min + offset;
	}
}
