/*
 * Moves the object between fixed points at startPos plus index times delta, one step every
 * duration seconds, because Move schedules itself again with Invoke.
 */
using UnityEngine;

public class DiscoMove : MonoBehaviour
{
	public enum Method
	{
		Loop, PingPong
	}

	public Vector3 delta;

	public int count = 1;
	public float duration = 1.0f;
	public Method method = Method.PingPong;

	private Vector3 startPos;
	private int index;

	private int dir = 1;

	void Start()
	{
		Invoke("Move", duration);
		startPos = transform.position;
	}
	
	private void Move()
	{
		if (method == Method.Loop)
		{
			index = (index + 1) % count;
		}
		else if (method == Method.PingPong)
		{
			index += dir;
			// With count 3, PingPong visits indices 1, 2, 3, 2, 1, 0, 1 and Loop visits 1, 2, 0.
			if (index == count || index == 0)
				dir *= -1;
		}

		transform.position = startPos + index * delta;

		Invoke("Move", duration);
	}
}
