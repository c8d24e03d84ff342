using UnityEngine;

/// <summary>
/// The flying body. It stays inactive on the catapult until launchNow, so velMag reads as moving
/// until its first physics step and a round cannot end while it waits.
/// </summary>
public class Character : MonoBehaviour
{
    public Rigidbody rb;
    public float groundMoveForce;
    public float velMag = Mathf.Infinity;
    public bool splatted;
    public float jetpackTime;
    public double flyTime;

    void FixedUpdate()
    {
        velMag = rb.velocity.magnitude;
        flyTime = System.Math.Max(0, flyTime - Time.deltaTime);
        jetpackTime = System.Math.Max(0, jetpackTime - Time.deltaTime);
    }
}
