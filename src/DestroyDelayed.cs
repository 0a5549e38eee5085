/*
 * Removes mySelf after delay seconds, locally with Destroy when it has no PhotonView, otherwise
 * through PhotonNetwork.Destroy called by the owning client.
 */
using UnityEngine;

public class DestroyDelayed : MonoBehaviour
{
    public GameObject mySelf;
    public float delay;
    float startTime;
    PhotonView pv;
    // Use this for initialization
    void Awake()
    {
        startTime = Time.time;
        pv = (PhotonView)mySelf.GetComponent("PhotonView");
        if (pv == null)
        {
            Destroy(mySelf, delay);
            // Pushing delay to float.MaxValue keeps the FixedUpdate test false, so the null pv is
            // never read.
            delay = float.MaxValue;
        }
    }

    void FixedUpdate()
    {
        if ((Time.time - startTime) >= delay && pv.isMine)
        {
            PhotonNetwork.Destroy(mySelf);
        }
    }
}
