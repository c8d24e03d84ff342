using UnityEngine;

/// <summary>
/// Keeps which skins are unlocked in ES2 and shows each skin page's lock (its child 0) from those
/// saves. Page 0 is no skin and has no lock.
/// </summary>
public class MissionManager : MonoBehaviour
{
    public Transform pages;

    public void checkForUnlock()
    {
        for (int i = 1; i < pages.childCount; i++)
        {
            pages.GetChild(i).GetChild(0).gameObject.SetActive(!ES2.Exists($"unlockedSkins?tag={i}"));
        }
    }

    public void shareUnlock(int id)
    {
        ES2.Save(true, $"unlockedSkins?tag={id}");
        pages.GetChild(id).GetChild(0).gameObject.SetActive(false);
    }
}
