using UnityEngine;

/// <summary>
/// Base for ship equipment; subclasses supply Activate and Init.
/// </summary>
public abstract class Equipment : MonoBehaviour
{
    public float Rate;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public abstract void Activate();
    public abstract void Init();
}
