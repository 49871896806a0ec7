/*
 * Keeps one banner-ad component reachable through Instance and shows a bottom banner on request.
 * The first ShowBanner builds the BannerView with the serialized unit id. Every call sends that
 * view a new ad request and then shows it.
 */
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Requests and shows the banner ad during a race.
/// </summary>
public class GoogleMobileAdsDemoScript : MonoBehaviour
{
    private static GoogleMobileAdsDemoScript m_Instance;
    private static object m_SingletonObject = new object();
    public static GoogleMobileAdsDemoScript Instance
    {
        get
        {
            lock (m_SingletonObject)
            {
                if (m_Instance == null)
                {
                    // Made from a Resources prefab on first access. Awake already runs during
                    // Instantiate and sets m_Instance.
                    GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefabs/GoogleMobileAds"));
                    m_Instance = prefab.GetComponent<GoogleMobileAdsDemoScript>();
                }
                return m_Instance;
            }
        }
    }

    [SerializeField] private string m_BannerAdUnitId = "race";
    private BannerView m_BannerView;

    void Awake()
    {
        m_Instance = this;
    }

    public void ShowBanner()
    {
        if (m_BannerView == null)
        {
            m_BannerView = new BannerView(m_BannerAdUnitId, AdSize.Banner, AdPosition.Bottom);
        }
        m_BannerView.LoadAd(new AdRequest.Builder().Build());
        m_BannerView.Show();
    }
}
