/*
 * Test screen for the ad placement "main": it loads an ad on start, shows it on request, and
 * reports the status and result on a label.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class showUnityadTest : MonoBehaviour {

	public UILabel label;

	void Start () {
		LoadAd ();
	}
	
	public void LoadAd () {
		UnityAdManager.Instance.LoadAd("main", () => {
			label.text = "UNITY AD READY";
			_adReady = true;
		});
	}

	private bool _adReady;
	public void ShowAd () {
		// _adReady is cleared before showing, so LoadAd must succeed again before the next ShowAd
		// can play.
		if (_adReady) {
			_adReady = false;
			UnityAdManager.Instance.ShowAd("main", (result) => {
				label.text = result.ToString ();
			});
		} else {
			DialogBox.Instance.ShowError ("no ad ready");
		}
	}
}
