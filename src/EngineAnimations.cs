/*
 * Fades engine and booster particle trails in and out by easing each system's startLifetime. Start
 * records the authored lifetimes and zeroes them. Update then moves each lifetime toward its
 * recorded value or toward zero, depending on EnginesOn and BoosterOn.
 */
using UnityEngine;

public class EngineAnimations : MonoBehaviour
{
    public ParticleSystem[] Engines;
    public ParticleSystem[] Booster;

    public bool EnginesOn;
    public bool BoosterOn;

    float[] LifetimesEngines;
    float[] LifetimesBooster;

    float lerpSpeedOff = 10f;
    /// <summary>
    /// Multiplied by deltaTime to form Lerp's t: at 60 fps, switching on closes about 83 percent of
    /// the gap per frame and switching off about 17 percent; Mathf.Lerp clamps t at 1, so below 20
    /// fps switching on snaps straight to the target.
    /// </summary>
    float lerpSpeedOn = 50f;

    // Use this for initialization
    void Start()
    {
        LifetimesEngines = new float[Engines.Length];
        LifetimesBooster = new float[Booster.Length];

        for (int i = 0; i < Engines.Length; ++i)
        {
            LifetimesEngines[i] = Engines[i].startLifetime;
            Engines[i].startLifetime = 0;
        }

        for (int i = 0; i < Booster.Length; ++i)
        {
            LifetimesBooster[i] = Booster[i].startLifetime;
            Booster[i].startLifetime = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < Engines.Length; ++i)
            if (EnginesOn)
                Engines[i].startLifetime = Mathf.Lerp(Engines[i].startLifetime, LifetimesEngines[i], Time.deltaTime * lerpSpeedOn);
            else
                Engines[i].startLifetime = Mathf.Lerp(Engines[i].startLifetime, 0f, Time.deltaTime * lerpSpeedOff);

        for (int i = 0; i < Booster.Length; ++i)
            if (BoosterOn)
                Booster[i].startLifetime = Mathf.Lerp(Booster[i].startLifetime, LifetimesBooster[i], Time.deltaTime * lerpSpeedOn);
            else
                Booster[i].startLifetime = Mathf.Lerp(Booster[i].startLifetime, 0f, Time.deltaTime * lerpSpeedOff);
    }
}
