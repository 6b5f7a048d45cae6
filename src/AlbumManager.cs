/*
 * Builds the achievement album. On enable it reconciles the user's achievement list with the known
 * achievement set, sorts it by order and binds each entry to a GumObject slot with claim, picture
 * and description callbacks. A claim goes through the server, then rebuilds the album and may
 * award the album-complete achievement. The picture and description views share one panel, label
 * and sprite, which ClosePic hides.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ObjectsID;
using Server;
using System;
using MainMenuUI;

public class AlbumManager : MonoBehaviour {

	[SerializeField]
	private GumObject[] gums;
	[SerializeField]
	private UILabel descriptionLabel;
	[SerializeField]
	private UISprite picSprite;
	[SerializeField]
	private GameObject picPanel;
	[SerializeField]
	private AudioSource audioSource;

	public void OnEnable () {
		Set ();
	}

	/// <summary>
	/// Slots are filled in list order, so the list must not hold more entries than gums has
	/// elements; slots beyond the list's length are not touched and keep what they last showed.
	/// </summary>
	void Set () {
		AddAchievementToUserAchievement ();
		List<UserAchievement> achievements = User.Instance.achievements.OrderBy (t => t.achievement.order).ToList ();
		int i = 0;
		foreach (var achivement in achievements) {
			UserAchievement ach = achivement;
			// Each closure captures ach, the entry of its own slot.
			gums [i].Set (achivement, () => {
				Claim (ach);
			}, (picName) => {
				ShowPic (ach, picName);
			});


			gums [i].OnClickAchievement = () => {
				ShowDescription (ach);
			};
			i++;
		}
	}

	/// <summary>
	/// NOTE: sometimes adding always to user achievements, after that we have to remove the last same keys
	/// </summary>
	void AddAchievementToUserAchievement () {
		// NOTE: remove the same keys from the end of array for client raund keys
		for (int i = 0; i < User.Instance.achievements.Count; i++) {
			// Only neighbours are compared, and the later one of an equal pair is removed, e.g.
			// keys [a, a, b] become [a, b]; equal keys that are not adjacent both stay.
			int j = i + 1;
			if (j < User.Instance.achievements.Count) {
				if (User.Instance.achievements [i].achievement.key == User.Instance.achievements [j].achievement.key) {
					User.Instance.achievements.RemoveAt (j);
				}
			}
		}
		// The ad100 entry's value is refreshed from the local ad counter on every rebuild.
		UserAchievement.FindOnUserAchievement ("ad100").value = CounterManager.Instance.adCount;
		for (int i = 0; i < MainManager.ACHIEVEMENTS.Count; i++) {
			// Any known achievement with no entry of the same key is appended with only its
			// definition set, so every known achievement has an entry before sorting.
			if (!User.Instance.achievements.Any (t => t.achievement.key == MainManager.ACHIEVEMENTS [i].key)) {
				var achievement = new UserAchievement () {
					achievement = MainManager.ACHIEVEMENTS [i]
				};
				User.Instance.achievements.Add (achievement);
			}
		}
	}

	void Claim (UserAchievement achivement) {
		DialogBox.Instance.ShowLoading ();
		ServerManager.Instance.ClaimAchievemenet (achivement.achievement.key, () => {
			audioSource.Play ();
			DialogBox.Instance.CloseLoading ();
			// Set runs again so the slots show the claimed state.
			Set ();
			// The album-complete achievement is added at most once, since a non-zero value means
			// it was already recorded.
			if (ChackAllCompelete) {
				if (UserAchievement.FindAchievement ("compeleteAlbum").value != 0) {
					return;
				}
				AchievementKeys.Instance.AddAchievement ("compeleteAlbum", 1);
			}
		});
	}

	bool ChackAllCompelete {
		get {
			int achievementCount = 0;
			foreach(var a in User.Instance.achievements){
				if(a.has_claimed || a.ClaimAvailable){
					achievementCount++;
				}
			}
			// True only when exactly 35 entries are claimed or claimable; 34 or 36 both give
			// false.
			if(achievementCount == 35){
				return true;
			}
			return false;
		}
	}

	void ShowPic (UserAchievement achivement, string picName) {
		descriptionLabel.text = Localization.Get (achivement.achievement.key);
		picSprite.spriteName = picName;
		picSprite.MakePixelPerfect ();
		NGUITools.SetActive (picPanel, true);
	}

	void ShowDescription (UserAchievement achivement) {
		descriptionLabel.text = string.Format (Localization.Get ("achievementDescription"), Localization.Get (achivement.achievement.key), achivement.achievement.star);
		picSprite.spriteName = "37";
		NGUITools.SetActive (picPanel, true);
	}

	public void ClosePic () {
		NGUITools.SetActive (picPanel, false);
	}
}
