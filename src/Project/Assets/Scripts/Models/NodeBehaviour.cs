/*
 * Detects a double tap or double click on its own object and raises NodeSelected, which Beam and
 * Column wire to their node's handler. Nothing fires while the object is inactive or the sample
 * projects window is open.
 */
using System;
using UnityEngine;

public class NodeBehaviour : MonoBehaviour
{
    public delegate void OnNodeSelectedHandler(UnityEngine.Object sender);
    public event OnNodeSelectedHandler NodeSelected;

    private float doubleClickStart = 0.0f;

    void Start()
    {
    }

	// Update is called once per frame
	void Update () 
    {
        if (this.gameObject.active && !ApplicationController.Instance.isSampleProjectsWindowOpen)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Input.touchCount == 1)
                {
                    Touch firstTouch = Input.GetTouch(0);
                    // On Android and iPhone, a single touch ending with tapCount above one is
                    // tested by raycast.
                    if (firstTouch.tapCount > 1 && firstTouch.phase == TouchPhase.Ended)
                    {
                        RaycastHit hit;
                        Ray ray = Camera.mainCamera.ScreenPointToRay(firstTouch.position);

                        if (Physics.Raycast(ray, out hit))
                        {
                            if (hit.transform == this.transform)
                            {
                                NodeSelected(this); 
                            }
                        }
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonUp(0))
                {
                    // Elsewhere, two mouse-button releases less than 0.5 seconds apart count as a
                    // double click.
                    if ((Time.time - doubleClickStart) < 0.5f)
                    {
                        OnDoubleClick();
                        // Setting the start to -1 makes a third quick click begin a new pair
                        // instead of firing again.
                        doubleClickStart = -1.0f;
                    }
                    else
                    {
                        doubleClickStart = Time.time;
                    }
                }
            }
        }
	}

    private void OnDoubleClick()
    {
        RaycastHit hit;
        Ray ray = Camera.mainCamera.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hit))
        {
            if (hit.transform.gameObject.GetComponent<NodeBehaviour>() != null)
            {
                // Every NodeBehaviour casts the same ray, so only the instance on the object that
                // was hit raises its event.
                if (hit.transform.gameObject.GetComponent<NodeBehaviour>() == this)
                {
                    NodeSelected(this);
                }
            }
        }
    }
}
