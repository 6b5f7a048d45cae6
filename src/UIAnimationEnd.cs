/*
 * Provides animation event targets: one sets OpenChestManager.AllowNextCard, the other clears the
 * named bool on this object's Animator.
 */
using UnityEngine;

public class UIAnimationEnd : MonoBehaviour
{
	public void ActiveAllowNextCard()
	{
		OpenChestManager.AllowNextCard = true;
	}
	public void DeactiveAniamtionState(string stateName)
	{
		GetComponent<Animator>().SetBool(stateName , false);
	}
}
