/*
 * Draws a row of room buttons, each enabling one of four cameras and disabling the other three,
 * plus a fullscreen toggle. Start caches every object tagged GUIWindow, and each room button hides
 * those windows through CloseWindows.
 */
using UnityEngine;

public class CreateBasicMenu : MonoBehaviour
{
    public Camera Hangar;
    public Camera Bridge;
    public Camera Restroom;
    public Camera Storage;
    public GUISkin _interfaceSkin;
    private GameObject[] GUIWindows;
    public bool _showWindow;

    // Use this for initialization
    void Start()
    {
        // The objects are collected only once, so GUIWindow objects created after Start are not
        // closed by CloseWindows; if none are found, CloseWindows does nothing.
        GUIWindows = GameObject.FindGameObjectsWithTag("GUIWindow");
    }

    //Draw the buttons to the screen
    void OnGUI()
    {
        GUI.skin = _interfaceSkin;
        // Scales all following GUI coordinates from a 1280 by 768 layout to the real screen; at
        // 1920 by 1152 both factors are 1.5, so the Hangar button at 50, 650 is drawn at 75, 975.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 1280.0f, Screen.height / 768.0f, 1));

        // The skin assigned to _interfaceSkin must define customStyles 2 through 5, or this lookup
        // throws.
        if(GUI.Button(new Rect(50, 650, 96, 96), "Hangar", GUI.skin.customStyles[2]))
        {
            Hangar.enabled = true;
            Bridge.enabled = false;
            Restroom.enabled = false;
            Storage.enabled = false;
            CloseWindows();
        }

        if(GUI.Button(new Rect(200, 650, 96, 96), "Bridge", GUI.skin.customStyles[3]))
        {
            Hangar.enabled = false;
            Bridge.enabled = true;
            Restroom.enabled = false;
            Storage.enabled = false;
            CloseWindows();
        }

        if(GUI.Button(new Rect(350, 650, 96, 96), "Quarters", GUI.skin.customStyles[4]))
        {
            Hangar.enabled = false;
            Bridge.enabled = false;
            Restroom.enabled = true;
            Storage.enabled = false;
            CloseWindows();
        }

        if (GUI.Button(new Rect(500, 650, 96, 96), "Credits", GUI.skin.customStyles[5]))
        {
            Hangar.enabled = false;
            Bridge.enabled = false;
            Restroom.enabled = false;
            Storage.enabled = true;
            CloseWindows();
        }

        if (GUI.Button(new Rect(650, 650, 96, 96), "Credits", GUI.skin.customStyles[5]))
        {
            Hangar.enabled = false;
            Bridge.enabled = false;
            Restroom.enabled = false;
            Storage.enabled = true;
            CloseWindows();
        }

        //Fullscreen
        if (GUI.Button(new Rect(500, 600, 150, 68), "fullscreen"))
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void CloseWindows()
    {
        // Every tagged window must carry a MainMenuGUI component, otherwise the cast yields null
        // and setting its flag throws.
        foreach (var window in GUIWindows)
        {
            ((MainMenuGUI)window.GetComponent("MainMenuGUI"))._showWindow = false;
        }
    }

}
