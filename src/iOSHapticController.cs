/*
 * Awake keeps the first instance across scene loads and destroys later copies, and each trigger
 * method makes a new UIKit feedback generator and fires it once.
 */
using UnityEngine;
using UIKit;

/// <summary>
/// Persistent singleton that fires the phone's haptics, only while toggle is on.
/// </summary>
public class iOSHapticController : MonoBehaviour
{
    public static iOSHapticController instance;
    /// <summary>
    /// False by default and never set in this class, so no haptics fire until other code turns it
    /// on.
    /// </summary>
    public bool toggle;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    public void TriggerImpactMedium()
    {
        if (toggle)
        {
            new UIImpactFeedbackGenerator(UIImpactFeedbackStyle.Medium).ImpactOccurred();
        }
    }

    public void TriggerNotificationSuccess()
    {
        if (toggle)
        {
            new UINotificationFeedbackGenerator().NotificationOccurred(UINotificationFeedbackType.Success);
        }
    }

    public void TriggerNotificationError()
    {
        if (toggle)
        {
            new UINotificationFeedbackGenerator().NotificationOccurred(UINotificationFeedbackType.Error);
        }
    }
}
