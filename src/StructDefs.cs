/*
 * Plain data holders: a seat Spot with its transform and occupying Kid, the bus's three speed
 * values, and a checkpoint's position, side and difficulty.
 */
using UnityEngine;

[System.Serializable]
public class Spot {
	public bool isVacant;
	public Transform pos;
	public Kid thisKid;
	public Spot(bool iv, Transform p, Kid k) {
		isVacant = iv;
		pos = p;
		thisKid = k;
	}
}

[System.Serializable]
public class BusSpeed {
	public float forward;
	public float lane;
	public float drift;
}

public class checkpointStatus {
	public Vector3 position;
	public bool isLeft;
	public int difficulty;
}
