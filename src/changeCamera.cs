/*
 * Cycles the view through four cameras, 1 to 2 to 3 to 4 and back to 1, on each click on this
 * object. Start turns camera 1 on, and each click finds the enabled camera and leaves only the
 * next one on.
 */
using UnityEngine;


public class changeCamera : MonoBehaviour {

	public Camera cam1; //main camera 
    public Camera cam2;
    public Camera cam3;
    public Camera cam4;

    /// <summary>
    /// Keeps its value between clicks. It starts at 0, so if no camera is enabled on the first
    /// click, nothing changes.
    /// </summary>
    private int activeCam; 
	// Use this for initialization
	void Start () {
        cam1.enabled = true;
	}
    void OnMouseDown()
    {
        // Later checks overwrite earlier ones, so the highest enabled camera wins. For example, if
        // cameras 1 and 3 are both on, the click switches to camera 4.
        if (cam1.enabled == true)
        {
            activeCam = 1;
        }
        if (cam2.enabled == true)
        {
            activeCam = 2;
        }
        if (cam3.enabled == true)
        {
            activeCam = 3;
        }
        if (cam4.enabled == true)
        {
            activeCam = 4;
        }

        // Only one branch runs, since the branches don't change activeCam, and each branch leaves
        // exactly one camera enabled.
        if (activeCam == 1)
        {
            cam1.enabled = false;
            cam2.enabled = true;
            cam3.enabled = false;
            cam4.enabled = false;

        }
        if (activeCam == 2)
        {
            cam1.enabled = false;
            cam2.enabled = false;
            cam3.enabled = true;
            cam4.enabled = false;
        }
        if (activeCam == 3)
        {
            cam1.enabled = false;
            cam2.enabled = false;
            cam3.enabled = false;
            cam4.enabled = true;
        }
        if (activeCam == 4)
        {
            cam1.enabled = true;
            cam2.enabled = false;
            cam3.enabled = false;
            cam4.enabled = false;
        }
    }
	// Update is called once per frame
	void Update () {
	
	}
}
