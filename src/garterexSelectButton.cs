/*
 * Acts as a navigable selection socket whose Index comes from its GameObject name, with Up, Down,
 * Left and Right linking to neighbouring sockets. When selected in the editor, it draws a bent
 * line to each neighbour.
 */
using UnityEngine;

public class garterexSelectButton : MonoBehaviour
{
	public int Index
	{
		get
		{
			return this._index;
		}
	}

	private void Awake()
	{
		int index;
		// Example: "Socket12" becomes "12" and parses to 12; a name like "SocketA" logs an error
		// and leaves Index at 0, the same value as "Socket0".
		if (int.TryParse(base.gameObject.name.Replace("Socket", ""), out index))
		{
			this._index = index;
			return;
		}
		Debug.LogError("Parse failed!   " + base.gameObject.name);
	}

	public garterexSelectButton Up;

	public garterexSelectButton Down;

	public garterexSelectButton Left;

	public garterexSelectButton Right;

	private void OnDrawGizmosSelected()
	{
		// Gizmos are drawn only when all four neighbours are assigned.
		if (!this.Up || !this.Down || !this.Left || !this.Right)
		{
			return;
		}
		Vector3 position = base.transform.position;
		Vector3 upPos = this.Up.transform.position;
		Vector3 downPos = this.Down.transform.position;
		Vector3 leftPos = this.Left.transform.position;
		Vector3 rightPos = this.Right.transform.position;
		Vector3 toUp = upPos - position;
		Vector3 toDown = downPos - position;
		Vector3 toLeft = leftPos - position;
		Vector3 toRight = rightPos - position;
		float upLength = toUp.magnitude;
		float downLength = toDown.magnitude;
		float leftLength = toLeft.magnitude;
		float rightLength = toRight.magnitude;
		toUp.Normalize();
		toDown.Normalize();
		toLeft.Normalize();
		toRight.Normalize();
		// Each line bends at its midpoint with a 0.5 offset that differs per direction. If A links
		// Right to B and B links Left to A, A's line bends up and B's bends down, so the two links
		// show as separate paths.
		Vector3 upBend = position + toUp * (upLength * 0.5f) + Vector3.left * 0.5f;
		Vector3 downBend = position + toDown * (downLength * 0.5f) + Vector3.right * 0.5f;
		Vector3 leftBend = position + toLeft * (leftLength * 0.5f) + Vector3.down * 0.5f;
		Vector3 rightBend = position + toRight * (rightLength * 0.5f) + Vector3.up * 0.5f;
		Gizmos.DrawLine(position, upBend);
		Gizmos.DrawLine(upBend, upPos);
		Gizmos.DrawLine(position, downBend);
		Gizmos.DrawLine(downBend, downPos);
		Gizmos.DrawLine(position, leftBend);
		Gizmos.DrawLine(leftBend, leftPos);
		Gizmos.DrawLine(position, rightBend);
		Gizmos.DrawLine(rightBend, rightPos);
	}

	private int _index;
}
