// Stand-in for the Google Mobile Ads plug-in (an ad service): no ad is ever loaded or shown; the
// banner says so with Debug.Log.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        private string m_AdUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            m_AdUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Banner " + m_AdUnitId + " requested: no ad service, no ad loaded");
        }

        public void Show()
        {
            Debug.Log("Banner " + m_AdUnitId + ": no ad to show");
        }
    }
}
