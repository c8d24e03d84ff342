/*
 * Fades the screen through white while switching levels. Fade starts a coroutine that enables the
 * camera, raises the material's alpha to 1, loads the level, lowers alpha back to 0 and then
 * disables the camera, with fading true throughout.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour
{
    private Camera cam;

    public Material fadeMat;
    private float alpha = 0.0f;
    [System.NonSerialized]
    public bool fading = false;

    // Use this for initialization
    void Awake()
    {
        // Keeps the object alive across the load so the coroutine can finish the fade-in.
        DontDestroyOnLoad(gameObject);
        cam = GetComponent<Camera>();
        fadeMat.color = new Color( 1f, 1f, 1f, 0f );
    }

    public void Fade( int targetLevel )
    {
        StartCoroutine( FadeTran( targetLevel ) );
    }

    private IEnumerator FadeTran( int targetLevel )
    {
        this.fading = true;
        cam.enabled = true;

        alpha = 0.0f;
        while (alpha < 1f)
        {
            // At 5 per second each half lasts about 0.2 seconds, and alpha can overshoot, e.g.
            // 0.98 + 0.05 = 1.03.
            alpha += Time.deltaTime * 5.0f;
            fadeMat.color = new Color( 1f, 1f, 1f, alpha );
            yield return null;
        }

        Application.LoadLevel( targetLevel );

        while (alpha > 0f)
        {
            alpha -= Time.deltaTime * 5.0f;
            fadeMat.color = new Color( 1f, 1f, 1f, alpha );
            yield return null;
        }

        // Resets alpha to exactly 0, since the loop can leave it negative.
        fadeMat.color = new Color( 1f, 1f, 1f, 0f );
        cam.enabled = false;
        this.fading = false;
    }
}
