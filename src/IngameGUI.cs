/*
 * Draws the in-race heads-up display each GUI pass from values read off the linked
 * VehicleController: lap count, total, best and current lap times, race position, kills, energy
 * bars, speed and a minimap with player markers. Times are split into single-digit strings so each
 * digit gets its own styled label. The best-lap digits are rebuilt only when the controller
 * reports a new best, while current and total times are rebuilt every pass. All drawing uses a
 * 1280x768 layout scaled to the real screen, and nothing is drawn while show is false.
 */
using UnityEngine;

public class IngameGUI : MonoBehaviour
{
    /// <summary>
    /// Copied once from the controller in Start, so a minimap texture swapped on the controller
    /// later is not picked up.
    /// </summary>
    private Texture2D minimap;

    public VehicleController myVC;
    public Texture2D myPosMarker;
    public Texture2D posMarker;

    /// <summary>
    /// Each group of six strings holds one digit apiece of a time shown as MM:SS:hh (tens and ones
    /// of minutes, seconds and hundredths); every string starts as "0" so the labels have text
    /// before any time arrives.
    /// </summary>
    private string mTBest = "0";
    private string mOBest = "0";
    private string sTBest = "0";
    private string sOBest = "0";
    private string hTBest = "0";
    private string hOBest = "0";

    /// <summary>
    /// Last best-lap value turned into digits, kept so the digit strings are rebuilt only when the
    /// controller's value differs.
    /// </summary>
    private float bestLapTime;

    private string mTCurr = "0";
    private string mOCurr = "0";
    private string sTCurr = "0";
    private string sOCurr = "0";
    private string hTCurr = "0";
    private string hOCurr = "0";

    private float currLapTime;

    private string mTAll = "0";
    private string mOAll = "0";
    private string sTAll = "0";
    private string sOAll = "0";
    private string hTAll = "0";
    private string hOAll = "0";

    private float allTime;

    public GUISkin _interfaceSkin;

    /// <summary>
    /// Gates the whole OnGUI pass; while false this component draws nothing at all.
    /// </summary>
    public bool show;

    private void Start()
    {
        // Start runs before the first OnGUI call, so myVC must already be assigned at that point
        // or this line fails.
        minimap = myVC.miniMap;
    }

    private void OnGUI()
    {
        if (!show)
            return;

        GUI.skin = _interfaceSkin;

        //timer
        
        if (bestLapTime != myVC.bestLapTime && myVC.bestLapTime != float.MaxValue)
        {
            // Reached only when the best lap changed and is not float.MaxValue, which the check
            // treats as no best lap yet, leaving the best digits at "0".
            bestLapTime = myVC.bestLapTime;
            // Example for 125.25 s: 125.25/60 = 2.0875 gives minute digits 0 and 2, 125.25 % 60 =
            // 5.25 gives second digits 0 and 5, and the fraction 0.25 times 100 = 25 gives
            // hundredths 2 and 5, shown as 02:05:25.
            mTBest = ((int)(bestLapTime / 60 / 10)).ToString("D1");
            mOBest = ((int)(bestLapTime/ 60 % 10)).ToString("D1");
            sTBest = ((int)(bestLapTime % 60 / 10)).ToString("D1");
            sOBest = ((int)(bestLapTime % 60 % 10)).ToString("D1");
            hTBest = ((int)(((bestLapTime - (int)bestLapTime) * 100f) / 10f)).ToString("D1");
            hOBest = ((int)(((bestLapTime - (int)bestLapTime) * 100f) % 10f)).ToString("D1");
        }

        // Current lap and total time are converted on every pass, unlike the best time, since both
        // change every frame.
        currLapTime = myVC.actLapTime;
        mTCurr = ((int)(currLapTime / 60 / 10)).ToString("D1");
        mOCurr = ((int)(currLapTime / 60 % 10)).ToString("D1");
        sTCurr = ((int)(currLapTime % 60 / 10)).ToString("D1");
        sOCurr = ((int)(currLapTime % 60 % 10)).ToString("D1");
        hTCurr = ((int)(((currLapTime - (int)currLapTime) * 100f) / 10f)).ToString("D1");
        hOCurr = ((int)(((currLapTime - (int)currLapTime) * 100f) % 10f)).ToString("D1");

        allTime = myVC.allTime;
        mTAll = ((int)(allTime / 60 / 10)).ToString("D1");
        mOAll = ((int)(allTime / 60 % 10)).ToString("D1");
        sTAll = ((int)(allTime % 60 / 10)).ToString("D1");
        sOAll = ((int)(allTime % 60 % 10)).ToString("D1");
        hTAll = ((int)(((allTime - (int)allTime) * 100f) / 10f)).ToString("D1");
        hOAll = ((int)(((allTime - (int)allTime) * 100f) % 10f)).ToString("D1");


        // Scales the fixed 1280x768 layout space to the real screen, so all Rects below are in
        // layout units; at 1920x1080 this is 1.5 by about 1.406.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 1280.0f, Screen.height / 768.0f, 1f));
        

        //lap & time
        GUILayout.BeginArea(new Rect(30, 30, 1220, 100));
            // Top row: lap counter on the left, timers in the middle, race position on the right,
            // with flexible space pushing them apart.
            GUILayout.BeginHorizontal();
                GUILayout.BeginHorizontal();
                    GUILayout.Label("", GUI.skin.customStyles[27]);
                    GUILayout.Label("" + myVC.lap, GUI.skin.customStyles[26]);
                    GUILayout.Label("/", GUI.skin.customStyles[26]);
                    GUILayout.Label("" + myVC.laps, GUI.skin.customStyles[26]);
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                //timer
                    GUILayout.BeginArea(new Rect(410, 0, 400, 100));
                        GUILayout.BeginVertical();
                            GUILayout.BeginHorizontal();
                                GUILayout.FlexibleSpace();
                                GUILayout.Label(mTAll, GUI.skin.customStyles[30]);
                                GUILayout.Label(mOAll, GUI.skin.customStyles[30]);
                                GUILayout.Label(":", GUI.skin.customStyles[31]);
                                GUILayout.Label(sTAll, GUI.skin.customStyles[30]);
                                GUILayout.Label(sOAll, GUI.skin.customStyles[30]);
                                GUILayout.Label(":", GUI.skin.customStyles[31]);
                                GUILayout.Label(hTAll, GUI.skin.customStyles[30]);
                                GUILayout.Label(hOAll, GUI.skin.customStyles[30]);
                                GUILayout.FlexibleSpace();
                            // The total time and best lap share one horizontal row, separated by
                            // this empty styled label.
                            GUILayout.Label("", GUI.skin.customStyles[29]);
                            GUILayout.FlexibleSpace();
                                GUILayout.Label(mTBest, GUI.skin.customStyles[30]);
                                GUILayout.Label(mOBest, GUI.skin.customStyles[30]);
                                GUILayout.Label(":", GUI.skin.customStyles[31]);
                                GUILayout.Label(sTBest, GUI.skin.customStyles[30]);
                                GUILayout.Label(sOBest, GUI.skin.customStyles[30]);
                                GUILayout.Label(":", GUI.skin.customStyles[31]);
                                GUILayout.Label(hTBest, GUI.skin.customStyles[30]);
                                GUILayout.Label(hOBest, GUI.skin.customStyles[30]);
                                GUILayout.FlexibleSpace();
                            GUILayout.EndHorizontal();
                            GUILayout.FlexibleSpace();
                            // Second row of the timer block shows the running lap time.
                            GUILayout.BeginHorizontal();
                                GUILayout.FlexibleSpace();
                                GUILayout.Label(mTCurr, GUI.skin.customStyles[30]);
                                GUILayout.Label(mOCurr, GUI.skin.customStyles[30]);
                                GUILayout.Label(":", GUI.skin.customStyles[31]);
                                GUILayout.Label(sTCurr, GUI.skin.customStyles[30]);
                                GUILayout.Label(sOCurr, GUI.skin.customStyles[30]);
                                GUILayout.Label(":", GUI.skin.customStyles[31]);
                                GUILayout.Label(hTCurr, GUI.skin.customStyles[30]);
                                GUILayout.Label(hOCurr, GUI.skin.customStyles[30]);
                                GUILayout.FlexibleSpace();
                            GUILayout.EndHorizontal();
                        GUILayout.EndVertical();
                    GUILayout.EndArea();
                GUILayout.FlexibleSpace();
                    GUILayout.BeginHorizontal();
                        // Race position over the number of players, e.g. "3/8".
                        GUILayout.Label("" + myVC.Pos, GUI.skin.customStyles[26]);
                        GUILayout.Label("/", GUI.skin.customStyles[26]);
                        GUILayout.Label("" + myVC.NumberOfPlayers, GUI.skin.customStyles[26]);
                        GUILayout.Label("", GUI.skin.customStyles[28]);
                    GUILayout.EndHorizontal();
                GUILayout.EndHorizontal();
        GUILayout.EndArea();

        //kills
        if (myVC.Mode == 1)
        {
            // Kills are shown only in Mode 1 as two digits, e.g. 27 kills gives labels "2" and
            // "7"; 100 or more makes the first label two characters wide.
            GUILayout.BeginArea(new Rect(1100, 130, 150, 100));
                GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    int kills10 = myVC.Kills / 10;
                    GUILayout.Label(kills10.ToString("D1"), GUI.skin.customStyles[26]);
                    int kills = myVC.Kills % 10;
                    GUILayout.Label(kills.ToString("D1"), GUI.skin.customStyles[26]);
                    GUILayout.Label("", GUI.skin.customStyles[61]);
                GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        //info bar
        GUILayout.BeginArea(new Rect(426, 674, 434, 100));
            //WEAPON
            if (myVC.Mode == 1)
            {
                // Weapon slot appears only in Mode 1; each slot is a 64x64 icon, with slots 74
                // units apart so there is a 10-unit gap between them.
                GUILayout.BeginArea(new Rect(0, 0, 64, 64));
                    GUILayout.Label("", GUI.skin.customStyles[37]);
                GUILayout.EndArea();
                // The overlay covers the top part of the icon in proportion to used energy, e.g.
                // 30 of 120 energy gives (1 - 0.25) * 64 = 48 units covered.
                GUILayout.BeginArea(new Rect(0, 0, 64, (1 - (myVC.WeaponEnergy / myVC.MaxEnergyWeapon)) * 64));
                    GUILayout.Label("", GUI.skin.customStyles[33]);
                GUILayout.EndArea();
                // selectedDistibution values 1, 2 and 3 draw a highlight over the weapon, boost
                // and shield slots respectively; any other value highlights none of them.
                if (myVC.selectedDistibution == 1)
                {
                    GUILayout.BeginArea(new Rect(0, 0, 64, 64));
                        GUILayout.Label("", GUI.skin.customStyles[49]);
                    GUILayout.EndArea();
                }
            }
            //BOOST
            GUILayout.BeginArea(new Rect(74, 0, 64, 64));
                GUILayout.Label("", GUI.skin.customStyles[38]);
            GUILayout.EndArea();
            GUILayout.BeginArea(new Rect(74, 0, 64, (1 - (myVC.BoosterEnergy / myVC.MaxEnergyBooster)) * 64));
                GUILayout.Label("", GUI.skin.customStyles[34]);
            GUILayout.EndArea();
            if (myVC.selectedDistibution == 2)
            {
                GUILayout.BeginArea(new Rect(74, 0, 64, 64));
                    GUILayout.Label("", GUI.skin.customStyles[50]);
                GUILayout.EndArea();
            }
            //SHIELD
            GUILayout.BeginArea(new Rect(148, 0, 64, 64));
                GUILayout.Label("", GUI.skin.customStyles[39]);
            GUILayout.EndArea();
            GUILayout.BeginArea(new Rect(148, 0, 64, (1 - (myVC.ShieldEnergy / myVC.MaxShieldPoints)) * 64));
                GUILayout.Label("", GUI.skin.customStyles[35]);
            GUILayout.EndArea();
            if (myVC.selectedDistibution == 3)
            {
                GUILayout.BeginArea(new Rect(148, 0, 64, 64));
                    GUILayout.Label("", GUI.skin.customStyles[51]);
                GUILayout.EndArea();
            }
            
            //HULL
            GUILayout.BeginArea(new Rect(222, 0, 64, 64));
                GUILayout.Label("", GUI.skin.customStyles[46]);
            GUILayout.EndArea();
            // Hull points are cast to float so the ratio is fractional, e.g. 75 of 100 gives (1 -
            // 0.75) * 64 = 16 units covered.
            GUILayout.BeginArea(new Rect(222, 0, 64, (1 - ((float)myVC.HullPoints / (float)myVC.MaxHullPoints)) * 64));
                GUILayout.Label("", GUI.skin.customStyles[45]);
            GUILayout.EndArea();
            
            //MINE
            GUILayout.BeginArea(new Rect(296, 0, 64, 64));
                GUILayout.Label("", GUI.skin.customStyles[44]);
            GUILayout.EndArea();
            // Unlike the other bars, this height is SecondaryWait itself times 64, so a value of
            // 0.5 covers 32 units.
            GUILayout.BeginArea(new Rect(296, 0, 64, myVC.SecondaryWait * 64));
                GUILayout.Label("", GUI.skin.customStyles[43]);
            GUILayout.EndArea();
            //HOVER
            GUILayout.BeginArea(new Rect(370, 0, 64, 64));
                GUILayout.Label("", GUI.skin.customStyles[36]);
            GUILayout.EndArea();
            // Hover layers stack: the active overlay, then one more layer for HoverLevel above 0
            // and another above 1, drawn in that order over the base icon.
            if (myVC.HoverActive)
            {
                GUILayout.BeginArea(new Rect(370, 0, 64, 64));
                    GUILayout.Label("", GUI.skin.customStyles[40]);
                GUILayout.EndArea();
                if (myVC.HoverLevel > 0)
                {
                    GUILayout.BeginArea(new Rect(370, 0, 64, 64));
                        GUILayout.Label("", GUI.skin.customStyles[41]);
                    GUILayout.EndArea();
                }
                if (myVC.HoverLevel > 1)
                {
                    GUILayout.BeginArea(new Rect(370, 0, 64, 64));
                        GUILayout.Label("", GUI.skin.customStyles[42]);
                    GUILayout.EndArea();
                }
            }
            
        GUILayout.EndArea();

        //speedo
        GUILayout.BeginArea(new Rect(30, 674, 200, 100));
            GUILayout.BeginHorizontal();
                GUILayout.Label("", GUI.skin.customStyles[32]);
                // Speed split into three digits, e.g. 237.8 km/h: 237.8/100 gives 2, 237.8 % 100 /
                // 10 = 3.78 gives 3, and 37.8 % 10 = 7.8 gives 7; at 1000 or more the first label
                // holds every digit above the tens.
                int kmh100 = (int)(myVC.KMH / 100);
                GUILayout.Label(kmh100.ToString("D1"), GUI.skin.customStyles[26]);
                int kmh10 = (int)(myVC.KMH % 100 / 10);
                GUILayout.Label(kmh10.ToString("D1"), GUI.skin.customStyles[26]);
                int kmh1 = (int)(myVC.KMH % 100 % 10);
                GUILayout.Label(kmh1.ToString("D1"), GUI.skin.customStyles[26]);
            GUILayout.EndHorizontal();
        GUILayout.EndArea();

        //minimap
        GUILayout.BeginArea(new Rect(1100, 588, 150, 150));
            // Marker Rects below are relative to this 150x150 area because BeginArea opens a GUI
            // group.
            GUILayout.Box(minimap);
            bool first = true;
            Vector2 oldPos = new Vector2();
            // The first entry is taken as this player's own position and drawn with myPosMarker;
            // all later entries get posMarker, and an empty list draws only the map.
            foreach (var pos in myVC.playerPositions)
            {
                if (first)
                {
                    oldPos = pos;
                    first = false;
                }
                else
                {
                    // Positions are read as 0..1 fractions with y flipped and the 20x20 marker
                    // centred, e.g. (0.5, 0.2) gives a Rect at x 65, y 110.
                    GUI.Box(new Rect(pos.x * 150 - 10, 150 - (pos.y * 150) - 10, 20, 20), posMarker);
                }
                // Runs after every entry, so the own marker is redrawn after each other marker and
                // ends up drawn on top of them.
                GUI.Box(new Rect(oldPos.x * 150 - 10, 150 - (oldPos.y * 150) - 10, 20, 20), myPosMarker);
            }
        GUILayout.EndArea();
    }
}
