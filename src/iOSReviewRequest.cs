using UnityEngine.iOS;

public static class iOSReviewRequest
{
    /// <summary>
    /// Asks the store for its review prompt; the store decides whether it shows.
    /// </summary>
    public static void Request()
    {
        Device.RequestStoreReview();
    }
}
