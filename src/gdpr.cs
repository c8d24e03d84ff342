/*
 * Drives a consent panel: Start reads the saved ad and analytics choices, defaulting to on, and
 * shows the matching child of each toggle. The toggle methods flip a flag together with its
 * visible child, and setGDPR saves both flags and closes the panel. On the first close it fades a
 * full-screen image and starts game services on GlobalControl.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class gdpr : MonoBehaviour
{
    /// <summary>
    /// Only index 2 is used, by showGdprSettings, so the array needs at least three entries.
    /// </summary>
    public GameObject[] panels;
    
    public Transform mainToggle; //on/off

    public Button playBtn;

    public Transform adToggle;

    public Transform analyticToggle;

    public Image fader;
    
    /// <summary>
    /// Found by tag in Start; setGDPR calls it, so an object tagged GameController with a
    /// GlobalControl must exist.
    /// </summary>
    private GlobalControl gcScript;
    public bool adTracking = true;
    public bool analyticTracking = true;

    // Start is called before the first frame update
    void Start()
    {
        gcScript = GameObject.FindWithTag("GameController").GetComponent<GlobalControl>();
        
        adTracking = ES2.Exists("gdpr?tag=adTracking") ? ES2.Load<bool>("gdpr?tag=adTracking") : true;
        if(adTracking)
        {   
            adToggle.GetChild(0).gameObject.SetActive(true);
            adToggle.GetChild(1).gameObject.SetActive(false);
        }
        else
        {   
            adToggle.GetChild(0).gameObject.SetActive(false);
            adToggle.GetChild(1).gameObject.SetActive(true);
        }
        analyticTracking = ES2.Exists("gdpr?tag=analyticTracking") ? ES2.Load<bool>("gdpr?tag=analyticTracking") : true;
        if(analyticTracking)
        {   
            analyticToggle.GetChild(0).gameObject.SetActive(true);
            analyticToggle.GetChild(1).gameObject.SetActive(false);
        }
        else
        {   
            analyticToggle.GetChild(0).gameObject.SetActive(false);
            analyticToggle.GetChild(1).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reads the button's own interactable state as the truth and only mirrors it on mainToggle; no
    /// consent flag changes.
    /// </summary>
    public void togglePlayBtn()
    {
        if(playBtn.interactable)
        {
            playBtn.interactable = false;
            mainToggle.GetChild(0).gameObject.SetActive(false);
            mainToggle.GetChild(1).gameObject.SetActive(true);
        }else
        {
            playBtn.interactable = true;
            mainToggle.GetChild(0).gameObject.SetActive(true);
            mainToggle.GetChild(1).gameObject.SetActive(false);
        }
    }

    public void setGDPR()
    {
        // Read before the saves below, so it reflects whether a "gdpr" entry existed before this
        // call.
        var isPresent = ES2.Exists("gdpr");
        ES2.Save(adTracking, "gdpr?tag=adTracking");
        ES2.Save(analyticTracking, "gdpr?tag=analyticTracking");
        if(!isPresent)
        {
            fader.gameObject.SetActive(true);
            Sequence s = DOTween.Sequence();
            s.Append(fader.DOFade(1, 0.25f));
            // OnStart fires once the fade-in has finished, so the panel hides and services start
            // at full opacity.
            s.Append(fader.DOFade(0, 0.25f)
                .OnStart(()=>{
                    gameObject.SetActive(false);
                    gcScript.startGameServices();
            }));
            s.OnComplete(()=>{ fader.gameObject.SetActive(false);});
        }
        else
            gameObject.SetActive(false);
    }

    public void toggleAdTracking()
    {
        //0 - yes, 1 - no
        if(adToggle.GetChild(0).gameObject.activeSelf)
        {
            adTracking = false;
            adToggle.GetChild(0).gameObject.SetActive(false);
            adToggle.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            adTracking = true;
            adToggle.GetChild(0).gameObject.SetActive(true);
            adToggle.GetChild(1).gameObject.SetActive(false);
        }
    }
    public void toggleAnalyticTracking()
    {
        if(analyticToggle.GetChild(0).gameObject.activeSelf)
        {
            analyticTracking = false;
            analyticToggle.GetChild(0).gameObject.SetActive(false);
            analyticToggle.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            analyticTracking = true;
            analyticToggle.GetChild(0).gameObject.SetActive(true);
            analyticToggle.GetChild(1).gameObject.SetActive(false);
        }
    }

    public void showPrivacyPolicy()
    {
        Application.OpenURL("https://www.studio-site.example/privacy");
    }

    public void showGdprSettings()
    {
        panels[2].SetActive(true);
        gameObject.SetActive(true);
    }
}
