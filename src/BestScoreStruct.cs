/*
 * Holds a score with the army and position it refers to, starting at zero, no army and the origin.
 */
using UnityEngine;

public class BestScoreStruct {
	public int bestScore;
	public Army targetArmy;
	public Vector3 targetPosition;

	public BestScoreStruct () {
		this.bestScore = 0;
		this.targetArmy = null;
		this.targetPosition = Vector3.zero;
	}
}
