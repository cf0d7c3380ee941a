/*
 * Each frame, places this object one unit from the target node's center toward the main camera,
 * turns it to face the camera, and scales it with camera distance.
 */
using UnityEngine;

public class OkBehaviour : MonoBehaviour {

    public Node target;
    public Vector3 distance = Vector3.zero;
    
    void Start () {
	
	}
	
	void Update () {
		if(target != null)
        {
            Vector3 cameraPosition = Camera.mainCamera.transform.position;

            transform.position = Vector3.MoveTowards(target.objectCenter, Camera.main.transform.position, 1);

            transform.LookAt(cameraPosition);
            transform.RotateAround(transform.right, 90);

            // Scale is linear in distance: at 200 units, distanceFloat is 2 and every axis scale
            // is 5.
            float distanceFloat = Vector3.Distance(transform.position, cameraPosition) / 100.0f;
            
            transform.localScale = new Vector3(distanceFloat * 2.5f,  distanceFloat * 2.5f, distanceFloat * 2.5f);
        }
	}
}
