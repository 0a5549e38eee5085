/*
 * Makes a LineRenderer flicker by setting each vertex every frame to its base position plus a
 * random offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnergyTrailAnim : MonoBehaviour
{
    private LineRenderer lr;
    public List<Vector3> pos;
    public List<float> strength;

    public Vector3 MaxOffset;

    Vector3 actPos;

    // Use this for initialization
    void Start()
    {
        lr = (LineRenderer)gameObject.GetComponent("LineRenderer");
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < pos.Count; i++)
        {
            // The offset on each axis is uniform within plus or minus MaxOffset times strength, so
            // MaxOffset.x 0.5 and strength 0.2 give up to 0.1; strength and the renderer's vertex
            // count must cover every entry of pos.
            actPos.x = pos[i].x + UnityEngine.Random.Range(-1f, 1f) * MaxOffset.x * strength[i];
            actPos.y = pos[i].y + UnityEngine.Random.Range(-1f, 1f) * MaxOffset.y * strength[i];
            actPos.z = pos[i].z + UnityEngine.Random.Range(-1f, 1f) * MaxOffset.z * strength[i];
            lr.SetPosition(i, actPos);
            
        }
    }
}
