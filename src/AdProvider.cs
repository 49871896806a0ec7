using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Common surface for one ad network: load and show calls, readiness flags and bool completion
/// events for interstitial and video ads.
/// </summary>
public interface AdProvider
{
    //  외부에 이벤트 플래그 노출
    /// <summary>
    /// 플래그 설정
    /// </summary>
    event Action<bool> OnInterstitialFinished;

    /// <summary>
    /// 인터스턴셜 광고 로드완료 플래그
    /// </summary>
    event Action<bool> OnInterstitialLoadComplete;

    /// <summary>
    /// 비디로 광고 출력 플래그
    /// </summary>
    event Action<bool> OnVideoFinished;

    /// <summary>
    /// 비디오 광고 로드완료 플래그
    /// </summary>
    event Action<bool> OnVideoLoadComplete;


    /// <summary>
    /// ad 초기화
    /// </summary>
    void Init();

    /// <summary>
    /// 인터스 광고 로드
    /// </summary>
    void LoadInterstitial();

    /// <summary>
    /// 인터스 광고 출력
    /// </summary>
    void ShowInterstitial();

    /// <summary>
    /// 인터스 광고 출력  준비완료 플래그
    /// </summary>
    bool IsInterstitialReady { get; }

    /// <summary>
    /// 비디오 광고 로드
    /// </summary>
    void LoadVideo();

    /// <summary>
    /// 비디오 광고 출력
    /// </summary>
    void ShowVideo();

    /// <summary>
    /// 비디오 광고 출력 준비완료 플래그
    /// </summary>
    bool IsVideoReady { get; }

    /// <summary>
    /// Reports which network serves interstitials; None is the enum's default value.
    /// </summary>
    M_InterstitialProvider InterstitialProvider { get; }
    M_VideoProvider VideoProvider { get; }

    /// <summary>
    /// Lists the platforms on which this provider can be used.
    /// </summary>
    List<RuntimePlatform> AvaliablePlatfroms
    {
        get;
    }
}

/// <summary>
/// 인터스 광고 종류
/// </summary>
public enum M_InterstitialProvider
{
    None, AdMob, iAd, Chartboost
}

/// <summary>
/// 비디오 광고 종류
/// </summary>
public enum M_VideoProvider
{
    None, UnityAds, Vungle, AdColony, Chartboost
}
