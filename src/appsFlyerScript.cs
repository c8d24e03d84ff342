/*
 * Starts AppsFlyer with the configured dev key and ID, then forwards each Firebase Messaging push
 * token to it as the uninstall-tracking token.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Messaging;
using Firebase;
 

public class appsFlyerScript : MonoBehaviour
{
    public static appsFlyerScript instance;
    
    public string devKey; 
    public string iosID;
    public string androidID;

    private bool tokenSent;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        AppsFlyer.setAppsFlyerKey(devKey);//настройка аппсфлаера
        AppsFlyer.setAppID(androidID);//проброс ВАШЕГО ID
        AppsFlyer.init(devKey);//запуск сервиса
        FirebaseMessaging.TokenReceived += OnTokenReceived; //вызов события OnTokenReceived при получении ответа с push-токеном
    }
    void Update()
    {
    }

    /// <summary>
    /// Receives tokens only after Start has subscribed it.
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        AppsFlyer.updateServerUninstallToken(token.Token);//хватаем push-токен и передаем в аппсфлаер
    }

    /// <summary>
    /// Unsubscribing from the static TokenReceived event stops it calling back into a destroyed
    /// object.
    /// </summary>
    void OnDestroy()
    {
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }
}
