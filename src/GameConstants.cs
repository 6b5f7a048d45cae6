/*
 * Shared static settings: chest timers, turn times, fake elapsed times, tutorial, Google and
 * market flags, team colours and the mapping from trophies to rank.
 */
using UnityEngine;

public class GameConstants : MonoBehaviour {
	public static int FreeChestTime = 86400;
	public static int WarChestTime = 43200;

	/// <summary>
	/// Rounds up at five medals per hour of remainingTime, read as seconds: 5400 gives 1.5 × 5 =
	/// 7.5, so 8, and 0 gives 0.
	/// </summary>
	public static int MedalCountForOpenChest (float remainingTime) {
		return Mathf.CeilToInt ((remainingTime / 3600) * 5);
	}

	public static bool TutorialMode = false;

	/// <summary>
	/// Each read builds a new Color from the Color32 value.
	/// </summary>
	public static Color RedColor {
		get {
			return new Color32 (164, 16, 16, 255);
		}
	}

	public static Color BlueColor {
		get {
			return new Color32 (0, 0, 255, 255);
		}
	}


	/// <summary>
	/// Thresholds are checked from the highest down and the first match wins: 2150 gives r6, 1974
	/// gives r3, and anything below 1900, negatives included, gives r1.
	/// </summary>
	public static string GetRank (int trophy) {
		if (trophy >= 10000) {
			return "r13";
		} else if (trophy >= 7500) {
			return "r12";
		} else if (trophy >= 5000) {
			return "r11";
		} else if (trophy >= 4000) {
			return "r10";
		} else if (trophy >= 3000) {
			return "r9";
		} else if (trophy >= 2400) {
			return "r8";
		} else if (trophy >= 2200) {
			return "r7";
		} else if (trophy >= 2100) {
			return "r6";
		} else if (trophy >= 2000) {
			return "r5";
		} else if (trophy >= 1975) {
			return "r4";
		} else if (trophy >= 1950) {
			return "r3";
		} else if (trophy >= 1900) {
			return "r2";
		} else {
			return "r1";
		}
	}

	public static float PlayerTime = 15;
	public static float OpponentTime = 30;
	public static float FixedFrameSpeed = 4;

	public static float ElapsedTimeFake1 = 0.3f;
	public static float ElapsedTimeFake2 = 0.2f;
	public static float ElapsedTimeFake3 = 0.1f;

	public static bool GoogleInitializeFailed = false;

	public static MarketType Market = MarketType.GOOGLE_PLAY;

}
