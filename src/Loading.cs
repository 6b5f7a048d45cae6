/*
 * Works as an animation event: when the loading animation ends, the loading view closes and the
 * no-response dialog opens.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
	public void OnEndAnimation()
	{
		DialogBox.Instance.CloseLoading();
		DialogBox.Instance.ShowNoResponse();
	}
}
