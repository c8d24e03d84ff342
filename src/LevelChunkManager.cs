using UnityEngine;

/// <summary>
/// Places the finish line at the level's target distance, once per level. GlobalControl clears
/// placedFinishLine when the next level follows in the same flight.
/// </summary>
public class LevelChunkManager : MonoBehaviour
{
    public GlobalControl gcScript;
    public Transform finishLine;
    public bool placedFinishLine;

    public void init()
    {
        placeFinishLine();
    }

    void Update()
    {
        if (!placedFinishLine)
        {
            placeFinishLine();
        }
    }

    /// <summary>
    /// The distance already flown in this level is behind the character, so the line stands the
    /// rest of the target ahead of it.
    /// </summary>
    void placeFinishLine()
    {
        Vector3 p = finishLine.position;
        finishLine.position = new Vector3(p.x, p.y, gcScript.character.transform.position.z + (float)gcScript.xp - gcScript.distance);
        placedFinishLine = true;
    }
}
