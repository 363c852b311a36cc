using UnityEngine;

public class chk_point : MonoBehaviour {

	// The checkpoint last passed, where game_handling puts the car back.
	public static Vector3 tempPosition;
	public static Vector3 tempRotation;

	void OnTriggerEnter (Collider other){
		if (other.tag == "Player") {
			tempPosition = transform.position;
			tempRotation = transform.rotation.eulerAngles;
		}
	}
}
