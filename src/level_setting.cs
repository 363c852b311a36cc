using UnityEngine;

public class level_setting : MonoBehaviour {

	// The countdown of the level in play, in seconds: game_handling shows it, counts it down and
	// adds to it.
	public static float missiontime;
	// This level's mission time in seconds, set in the scene.
	public float time;

	void Start () {
		missiontime = time;
	}
}
