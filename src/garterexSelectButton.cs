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
		if (!this.Up || !this.Down || !this.Left || !this.Right)
		{
			return;
		}
		Vector3 position = base.transform.position;
		Vector3 position2 = this.Up.transform.position;
		Vector3 position3 = this.Down.transform.position;
		Vector3 position4 = this.Left.transform.position;
		Vector3 position5 = this.Right.transform.position;
		Vector3 a = position2 - position;
		Vector3 a2 = position3 - position;
		Vector3 a3 = position4 - position;
		Vector3 a4 = position5 - position;
		float magnitude = a.magnitude;
		float magnitude2 = a2.magnitude;
		float magnitude3 = a3.magnitude;
		float magnitude4 = a4.magnitude;
		a.Normalize();
		a2.Normalize();
		a3.Normalize();
		a4.Normalize();
		Vector3 vector = position + a * (magnitude * 0.5f) + Vector3.left * 0.5f;
		Vector3 vector2 = position + a2 * (magnitude2 * 0.5f) + Vector3.right * 0.5f;
		Vector3 vector3 = position + a3 * (magnitude3 * 0.5f) + Vector3.down * 0.5f;
		Vector3 vector4 = position + a4 * (magnitude4 * 0.5f) + Vector3.up * 0.5f;
		Gizmos.DrawLine(position, vector);
		Gizmos.DrawLine(vector, position2);
		Gizmos.DrawLine(position, vector2);
		Gizmos.DrawLine(vector2, position3);
		Gizmos.DrawLine(position, vector3);
		Gizmos.DrawLine(vector3, position4);
		Gizmos.DrawLine(position, vector4);
		Gizmos.DrawLine(vector4, position5);
	}

	private int _index;
}
