/*
 * Decides when and which cross promotion appears. Awake counts app opens in PlayerPrefs and
 * subscribes to the DataClient, whose initialisation starts in Start; on success, server UTM
 * values override the inspector ones and AssignNewDisplayAndLoad picks the display when promotions
 * are on. On opens that hit the frequency, DownloadPromotion fetches the promotion text and image
 * for the stored directory index, DisplayPromotion enforces the minimum delay, and WaitAndShowAd
 * shows the promotion and advances the index. Closing or clicking restarts the delay timer, and
 * closing can load another promotion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DordaTor;

/// <summary>
/// Data client used for management of promotions.
///
/// <para>
/// To enable cross promotions, add the
/// <c>PromotionsManager</c> prefab to your scene. In addition,
/// ensure that there is <see cref="PromotionDisplay" />
/// component under your PrimaryDisplay game object.
/// </para>
///
/// <para>
/// In addition to wrapping a <see cref="DataClient" />, the manager
/// handles automatic promotions display, navigation, network access,
/// and device specification checks.
/// </para>
/// </summary>

[RequireComponent(typeof(DataClient))]
public class PromotionsManager : MonoBehaviour
{
    /// <summary>
    /// Both counters live in PlayerPrefs, so they persist across launches, and each setter saves
    /// immediately.
    /// </summary>
    private const string NUM_TIMES_OPENED_STORAGE_KEY = "CrossPromo:NumTimesOpened";
    private const string PROMO_DIR_INDEX_STORAGE_KEY = "CrossPromo:PromoDirIndex";

    [SerializeField] private PromotionDisplay primaryDisplay;

    [Header("Referral Params (Use {bundleID})")]
    [SerializeField] private string utm_source;
    [SerializeField] private string utm_medium;
    [SerializeField] private string utm_term;
    [SerializeField] private string utm_campaign;


    private IPromotionDisplay promotionDisplay;


    private DataClient dataClient;
    private DeviceSpecs deviceSpecs;
    /// <summary>
    /// When true, closing a promotion does not start another download in the same session.
    /// </summary>
    [SerializeField] private bool showOnlyOnePromoPerVisit = true;

    /// <value>
    /// Number of times the app has been opened (in recent history).
    /// </value>
    private int NumTimesOpened
    {
        get { return PlayerPrefs.GetInt(NUM_TIMES_OPENED_STORAGE_KEY, 0); }
        set
        {
            PlayerPrefs.SetInt(NUM_TIMES_OPENED_STORAGE_KEY, value);
            PlayerPrefs.Save();
        }
    }

    private int PromoDirIndex
    {
        get
        {
            int value = PlayerPrefs.GetInt(PROMO_DIR_INDEX_STORAGE_KEY, 0);
            // Wraps to 0 and stores that once the saved index reaches the promotion count, so
            // index 3 with three promotions becomes 0; this reads dataClient, which must already
            // be set.
            if (value >= dataClient.GetNumPromotions())
            {
                value = 0;
                PromoDirIndex = value;
            }
            return value;
        }
        set
        {
            PlayerPrefs.SetInt(PROMO_DIR_INDEX_STORAGE_KEY, value);
            PlayerPrefs.Save();
        }
    }
    private delegate void OnPromotionDownloaded(bool error, Promotion promotion);

    /// <summary>
    /// Also set in Awake, so the first promotion waits the full delay counted from startup.
    /// </summary>
    private float lastAdShownTime;
    private float TimeSinceLastAdShown { get { return Time.time - lastAdShownTime; } }

    private void Awake()
    {
        lastAdShownTime = Time.time;
        if (deviceSpecs == null)
        {
            deviceSpecs = new DeviceSpecs();
        }

        dataClient = this.GetComponent<DataClient>();
        // Subscribing here, before Initialize runs in Start, ensures the init callbacks are not
        // missed.
        dataClient.InitDone += OnDataClientInitialized;
        dataClient.InitFail += OnDataClientInitFailed;

        // Runs once each time this component wakes, and that count drives the frequency check
        // later.
        NumTimesOpened = NumTimesOpened + 1;
    }

    private void Start()
    {
        dataClient.Initialize(deviceSpecs);
    }

    private void DisplayPromotion(bool error, Promotion promotion)
    {
        if (error || promotion == null)
        {
            Debug.LogError("AdsManager cannot display promotion!");
            return;
        }

        // Enforce minimum delay between promotions
        float delay = dataClient.Delay;
        // Waits only for the remainder: with a 30 second delay and 10 seconds since the last ad,
        // waitTime is 20, and past the delay it is 0.
        float waitTime = System.Math.Max(0.0f, delay - TimeSinceLastAdShown);
        StartCoroutine(WaitAndShowAd(waitTime, promotion));
    }

    private IEnumerator WaitAndShowAd(float waitTime, Promotion promotion)
    {
        if (waitTime > 0.0f)
        {
            Debug.LogFormat("Show: waiting for {0} seconds...", waitTime);
        }
        yield return new WaitForSeconds(waitTime);

        if (promotionDisplay != null)
        {
            promotionDisplay.Show(promotion, deviceSpecs);
            // Advanced after Show, so the next download uses the next promotion directory; Show's
            // already-visible check does not stop this increment.
            PromoDirIndex += 1;
        }

    }

    private void AssignNewDisplayAndLoad()
    {
        IPromotionDisplay newDisplay = null;
        if (!dataClient.ShowPromo) { Debug.LogWarning("CrossPromotion is off"); }
        
        if (dataClient.ShowPromo)
        {
            newDisplay = primaryDisplay;
        }

        // Backup listener removal and assignment
        if (newDisplay != promotionDisplay)
        {
            // Unsubscribing from the old display before subscribing the new one keeps a display
            // from holding the same handlers twice across repeated calls.
            if (promotionDisplay != null)
            {
                promotionDisplay.OnBtnClickedEvent -= OnPromoClicked;
                promotionDisplay.OnAdClosedDone -= OnPromoClosed;
                promotionDisplay = null;
            }

            promotionDisplay = newDisplay;
            if (promotionDisplay != null)
            {
                promotionDisplay.OnBtnClickedEvent += OnPromoClicked;
                promotionDisplay.OnAdClosedDone += OnPromoClosed;
            }

        }

        // if a promotions display exists, download promotions
        if (promotionDisplay != null)
        {
            var frequency = dataClient.Frequency;
            // Downloads only on opens that are multiples of Frequency, so a Frequency of 3
            // downloads on the 3rd, 6th and 9th open; the count stays fixed within a session, so
            // later calls give the same result.
            if (NumTimesOpened % frequency == 0)
            {
                StartCoroutine(DownloadPromotion(DisplayPromotion));
            }
        }

    }

    private IEnumerator DownloadPromotion(OnPromotionDownloaded callback)
    {
        // Get download URL - infoData text
        string url = dataClient.GetAdInfoURLForDirIndex(PromoDirIndex);
        Debug.Log(url);
        using WWW www = new WWW(url);
        yield return www;

        // If either request fails, the callback receives error true and a null promotion.
        if (www.error == null)
        {
            // create an ad from promotion dir
            string rawXML = www.text;
            // The UTM fields passed here already hold any overrides applied in
            // OnDataClientInitialized.
            var promotion = Promotion.Create(rawXML, dataClient.BundleID, utm_source, utm_medium, utm_term, utm_campaign,dataClient.Resolution);

            // Get download URL - promo texture
            url = dataClient.GetAdImageURLForDirIndex(PromoDirIndex);
            Debug.Log(url);
            using WWW wwwImage = new WWW(url);
            yield return wwwImage;
            if (wwwImage.error == null)
            {
                promotion.texture = wwwImage.texture;

                // Call delegate with parsed promotion data
                callback(false, promotion);
                // Ends the coroutine so the failure callback below is not also invoked.
                yield break;
            }
        }
        callback(true, null);
    }

    public void OnDataClientInitialized()
    {
        if (dataClient.ShouldForceUpdate)
        {
            // System.Version compares component by component, so 1.10 counts as newer than 1.9;
            // both strings must parse, or the constructor throws.
            Version appVersion = new Version(dataClient.AppVersion);
            Version threshold = new Version(dataClient.UpdateThreshold);
            if (appVersion < threshold)
            {
                Debug.LogWarning("App needs to be Updated!");
                NativeBridge.Instance.ShowMessage("Update Available", "Please update game", "Ok");
            }
        }
        // Server values replace inspector ones only when non-empty, and this runs before
        // AssignNewDisplayAndLoad so the download uses them.
        if (!String.IsNullOrEmpty(dataClient.UtmSource))
            utm_source = dataClient.UtmSource;

        if (!String.IsNullOrEmpty(dataClient.UtmMedium))
            utm_medium = dataClient.UtmMedium;

        if (!String.IsNullOrEmpty(dataClient.UtmTerm))
            utm_term = dataClient.UtmTerm;

        if (!String.IsNullOrEmpty(dataClient.UtmCampaign))
            utm_campaign = dataClient.UtmCampaign;

        AssignNewDisplayAndLoad();
    }

    public void OnDataClientInitFailed()
    {
        Debug.LogError("AdsManager's DataClient failed to initialize");
    }

    public void OnPromoClosed(string adType)
    {
        lastAdShownTime = Time.time;
        if (!showOnlyOnePromoPerVisit)
        {
            AssignNewDisplayAndLoad();
        }
    }

    public void OnPromoClicked(string adType)
    {
        // Clicks also restart the delay timer, pushing back the next promotion.
        lastAdShownTime = Time.time;
    }
}
