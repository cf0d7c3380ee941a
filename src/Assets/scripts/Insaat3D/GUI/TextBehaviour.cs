using UnityEngine;

/*
 * Keeps a grid label turned to the main camera each frame so it stays visible to the user.
 */
public class TextBehaviour : MonoBehaviour {
	void Update () {
		transform.rotation = Camera.main.transform.rotation;
	}
}
