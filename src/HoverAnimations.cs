/*
 * Each frame the first four HoverSystems take the matching Emission rate.
 */
using UnityEngine;

public class HoverAnimations : MonoBehaviour {
  
    public ParticleSystem[] HoverSystems;
    public float[] Emission;
    
    void Awake() {
        Emission = new float[4];
    }
    
    void Update() {
        for (int i = 0; i < 4; i++)
        {
            HoverSystems[i].emissionRate = Emission[i];
        }
    }
}
