using UnityEngine;

/// <summary>
/// The shop's skin pages, one shown at a time: page 0 is no skin, page n is skin n.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
    public Transform pages;
    public MissionManager missionManagerScript;
    public int _currentPage;

    public void NextScreen()
    {
        showPage(_currentPage + 1);
    }

    public void PreviousScreen()
    {
        showPage(_currentPage - 1);
    }

    void showPage(int page)
    {
        _currentPage = Mathf.Clamp(page, 0, pages.childCount - 1);
        for (int i = 0; i < pages.childCount; i++)
        {
            pages.GetChild(i).gameObject.SetActive(i == _currentPage);
        }
    }
}
