/*
 * Builds and fills a skill cost meter made of garterexSpriteBar children, one per WidthArr entry.
 * It runs in the editor too, but Update refreshes only in play mode. The Refresh context menu
 * applies the values at once. Refresh recreates the children when their count differs from
 * WidthArr, lays them out by CostType, and sets each tier's fill, height and blink from
 * FirstEnableTierIndex and FirstDisableTierValue01. PlayEffect and EnableTo trigger per-tier
 * effects at the laid-out positions.
 */
using UnityEngine;

[ExecuteInEditMode]
public class garterexMpBar : MonoBehaviour
{
	public garterexSkill.CostType CostType;
	
	public float[] WidthArr = new float[] { 2.5f, 1.25f };
	public float Interval = 0.2f;
	public float ChargingHeight = 0.1f;
	public float ReadyHeight = 0.12f;
	
	public int FirstEnableTierIndex;
	[Range(0, 1)]
	public float FirstDisableTierValue01;
	
	public GameObject SpriteBarPrefab;
	private garterexSpriteBar[] _spriteBarArr;

	public ParticleSystem Effect;

	void Update()
	{
		if( Application.isPlaying )
		{
			Refresh( false );
		}
	}

	void OnEnable()
	{
		// Passing true includes inactive children, so bars hidden by an earlier layout are still
		// found.
		_spriteBarArr = GetComponentsInChildren<garterexSpriteBar>( true );
	}

	void OnValidate()
	{
	}

	[ContextMenu("Refresh")]
	void Refresh()
	{
		Refresh( true );
	}

	public void Refresh( bool immediately )
	{
		bool needRebuild = _spriteBarArr.Length != WidthArr.Length;
		if( needRebuild )
		{
			foreach( var item in _spriteBarArr )
			{
				// DestroyImmediate removes the old bars before the re-query below; a deferred
				// Destroy would let them be found again.
				DestroyImmediate( item.gameObject );
			}

			for( int i = 0; i < WidthArr.Length; i++ )
			{
				var go = Instantiate( SpriteBarPrefab );
				go.transform.parent = transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
				go.SetActive( true );
			}

			_spriteBarArr = GetComponentsInChildren<garterexSpriteBar>( true );
		}

		Vector3 offset = Vector3.zero;

		
		if( CostType == garterexSkill.CostType.Keep || CostType == garterexSkill.CostType.KeepWithThreshold )
		{
			// Keep-style meters start 0.05 to the left.
			offset += Vector3.left * 0.05f;
		}
		// Once stacks flat bars upward (y = 0, 0.2, 0.4 with Interval 0.2). Other types step
		// leftward, rotated -90° (x = -0.05, -0.25 for Keep).
		for( int i = 0; i < _spriteBarArr.Length; i++ )
		{
			if( i < WidthArr.Length )
			{
				_spriteBarArr[ i ].transform.localPosition = offset;
				if( CostType == garterexSkill.CostType.Once )
				{
					offset += Vector3.up * Interval;
					_spriteBarArr[ i ].Size = new Vector2( WidthArr[ i ], ChargingHeight );
					_spriteBarArr[ i ].transform.localEulerAngles = Vector3.zero;
				}
				else
				{
					offset += Vector3.left * Interval;
					_spriteBarArr[ i ].Size = new Vector2( WidthArr[ i ], ChargingHeight );
					_spriteBarArr[ i ].transform.localEulerAngles = Vector3.forward * -90f;
				}
			}
			else
			{
				_spriteBarArr[ i ].gameObject.SetActive( false );
			}
		}

		// With two tiers and FirstEnableTierIndex = 0, tier 0 is full, tall and blinking, and tier
		// 1 shows FirstDisableTierValue01. That partial tier looks disabled for Once and
		// KeepWithThreshold but ready for Keep. A value of -1 makes tier 0 the partial one.
		for( int i = 0; i < WidthArr.Length; i++ )
		{
			if( i < FirstEnableTierIndex + 1 )
			{
				_spriteBarArr[ i ].Value01 = 1;
				_spriteBarArr[ i ].Size.y = ReadyHeight;
				_spriteBarArr[ i ].ForegroundDisable = false;
				_spriteBarArr[ i ].UpdateBlink( true );
			}
			else if( i == FirstEnableTierIndex + 1 )
			{
				_spriteBarArr[ i ].Value01 = FirstDisableTierValue01;
				if( CostType == garterexSkill.CostType.Once || CostType == garterexSkill.CostType.KeepWithThreshold )
				{
					_spriteBarArr[ i ].Size.y = ChargingHeight;
					_spriteBarArr[ i ].ForegroundDisable = true;
					_spriteBarArr[ i ].UpdateBlink( false );
				}
				else if( CostType == garterexSkill.CostType.Keep )
				{
					_spriteBarArr[ i ].Size.y = ReadyHeight;
					_spriteBarArr[ i ].ForegroundDisable = false;
					_spriteBarArr[ i ].UpdateBlink( true );
				}
				else
				{
					Debug.LogError( "不支持的 CostType : " + CostType );
				}
			}
			else
			{
				_spriteBarArr[ i ].Value01 = 0;
				_spriteBarArr[ i ].Size.y = ChargingHeight;
				_spriteBarArr[ i ].ForegroundDisable = true;
				_spriteBarArr[ i ].UpdateBlink( false );
			}
		}
		// Update passes false, so during play the bars keep their own transition instead of
		// snapping.
		if( immediately )
		{
			foreach( var item in _spriteBarArr )
			{
				item.Reset01();
				item.UpdateSize();
			}
		}
	}

	public void PlayEffect( int index )
	{
		// Centres the effect half a bar width to the left of the bar's position and scales its x
		// to 2.5x the width; a width of 2.5 gives a shift of -1.25 and a scale of 6.25.
		Effect.transform.localPosition = _spriteBarArr[ index ].transform.localPosition - Vector3.right * WidthArr[index] * 0.5f;
		Effect.transform.localScale = new Vector3( WidthArr[ index ] * 2.5f, 0.75f, 1 );
		Effect.Play( true );
	}

	// 以爆发的方式消退
	public void EnableTo( int n )
	{
		// Indexes past the last bar are ignored.
		if( n < _spriteBarArr.Length )
		{
			_spriteBarArr[ n ].SqueezeEffect();
		}
	}
}
