using UnityEngine;

/// <summary>
/// The flying body. It stays inactive on the catapult until launchNow; velMag reads as moving
/// while it waits, so a round cannot end before the launch, and from then on it is the body's speed.
/// </summary>
public class Character : MonoBehaviour
{
    public Rigidbody rb;
    public float groundMoveForce;
    public float velMag = Mathf.Infinity;
    public bool splatted;
    public float jetpackTime;
    public double flyTime;

    void Awake()
    {
        velMag = rb.velocity.magnitude;
    }

    void FixedUpdate()
    {
        velMag = rb.velocity.magnitude;
        flyTime = System.Math.Max(0, flyTime - Time.deltaTime);
        jetpackTime = System.Math.Max(0, jetpackTime - Time.deltaTime);
    }
}
