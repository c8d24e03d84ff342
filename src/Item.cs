using UnityEngine;

/// <summary>
/// Base of the level's pickups.
/// </summary>
public class Item : MonoBehaviour
{
}
