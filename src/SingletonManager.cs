/*
 * Keeps one app-wide set of managers behind static getters. The first instance to wake claims the
 * slot and survives scene loads. It creates the plain-object managers plus the component-based
 * ones attached to its own GameObject, and any later copy destroys itself at once. The getters
 * return null until that first Awake has run.
 */
using UnityEngine;

public class SingletonManager : MonoBehaviour
{
    private static SingletonManager s_Instance = null;
    private static LocalizationManager s_LocalizationManager;
    private static SoundManager s_SoundManager;
    private static Purchaser s_Purchaser;
    private static SocialWrapper s_SocialWrapper;
    private static ReviewManager s_ReviewManager;
    private static AdsController s_AdsController;
	private static FirebaseManager s_FirebaseManager;

    public static LocalizationManager LocalizationManagerInstance
    {
        get
        {
            return s_LocalizationManager;
        }
    }
    public static SoundManager SoundManagerInstance
    {
        get
        {
            return s_SoundManager;
        }
    }
    public static Purchaser PurchaserInstance
    {
        get
        {
            return s_Purchaser;
        }
    }
    public static SocialWrapper SocialWrapperInstance
    {
        get
        {
            return s_SocialWrapper;
        }
    }
    public static ReviewManager ReviewManagerInstance
    {
        get
        {
            return s_ReviewManager;
        }
    }
    public static AdsController AdsController
    {
        get
        {
            return s_AdsController;
        }
    }

	 public static FirebaseManager FirebaseManager
	{
		get
		{
			return s_FirebaseManager;
		}
	}

    void Awake()
    {
        // A copy that arrives with a newly loaded scene is destroyed before it touches any static
        // field, so the managers created first stay in place.
        if (s_Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_Instance = this;
        DontDestroyOnLoad(gameObject);

        s_LocalizationManager = new LocalizationManager();
        s_Purchaser = new Purchaser();
        s_SocialWrapper = new SocialWrapper();
        s_ReviewManager = new ReviewManager();
        // These three are components, so they live and are destroyed with this GameObject.
        s_AdsController = gameObject.AddComponent<AdsController>();
        s_SoundManager = gameObject.AddComponent<SoundManager>();
		s_FirebaseManager = gameObject.AddComponent<FirebaseManager>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false value means the app is resuming, and at that point all pending local
        // notifications are cleared.
        if (pauseStatus == false)
        {
            LocalNotification.ClearAll();
        }
    }
}
