using UnityEngine;

public class Catapult : MonoBehaviour
{
    public Character character;
    public Vector3 launchVelocity;

    /// <summary>
    /// Releases the character at the catapult with the launch velocity.
    /// </summary>
    public void launchNow()
    {
        character.transform.position = transform.position;
        character.rb.velocity = launchVelocity;
        character.gameObject.SetActive(true);
    }
}
