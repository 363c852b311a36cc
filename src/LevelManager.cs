using UnityEngine;

public class LevelManager : MonoBehaviour {

	/// <summary>
	/// Credits the level's score and unlocks the level after CurrentLevel. UnlockedLevels is the
	/// highest level unlocked, 1-based, and never goes down.
	/// </summary>
	public static void LevelCompleted(){
		PlayerPrefs.SetInt ("Score", PlayerPrefs.GetInt ("Score") + game_handling.thisLevelScore);
		int next = PlayerPrefs.GetInt ("CurrentLevel", 1) + 1;
		if (PlayerPrefs.GetInt ("UnlockedLevels", 1) < next) {
			PlayerPrefs.SetInt ("UnlockedLevels", next);
		}
	}
}
