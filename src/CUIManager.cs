/*
 * Drives every screen of the racing game's UI from one MonoBehaviour: a lazily created singleton
 * that, in Start, loads all sprites under Resources/Images and then picks which panel to show from
 * the scene reported by CSceneManager. Menu panels wire their buttons to scene loads, car and map
 * choice, purchases and the volume preference, and they store those choices in static fields of
 * CRaceManager for the race scene to read. In race scenes it binds touch buttons to the target
 * CCarController. Rank markers move above racers every frame, while lap, rank, speed, nitro,
 * rocket and minimap dots refresh every 0.1 seconds. Sprites must be loaded before any panel is
 * shown, and the race methods need m_RaceManager and m_Target to be set.
 */
using UnityEngine;
using UnityEngine.UI;
using IAPC.Android.Util;


public class CUIManager: MonoBehaviour
{
    //THIS IS GLOBAL VARIABLE
    private static CUIManager m_Instance;
    /// <summary>
    /// Lock object that guards the check-and-create step in Instance, so that only one prefab copy
    /// is made by this getter.
    /// </summary>
    private static object m_SingletonObject = new object();
    /// <summary>
    /// Returns the existing instance, or instantiates the UIManager prefab from Resources and takes
    /// its CUIManager component. Instantiation runs that component's Awake, which also assigns
    /// m_Instance.
    /// </summary>
    public static CUIManager Instance
    {
        get
        {
            lock( m_SingletonObject )
            {
                if( m_Instance == null )
                {
                    GameObject gameObject = GameObject.Instantiate( Resources.Load<GameObject>( "Prefabs/UIManager" ) );
                    m_Instance = gameObject.GetComponent<CUIManager>();
                }

                return m_Instance;
            }
        }
    }
    /// <summary>
    /// Method form of Instance with the same lazy creation.
    /// </summary>
    public static CUIManager GetInstance()
    {
        return CUIManager.Instance;
    }
    /// <summary>
    /// Every sprite found under Resources/Images, filled in Start; GetResourceSprite searches this
    /// array, so it must be loaded before any Show method runs.
    /// </summary>
    private Sprite[]                    m_ResourceObjects;
    /// <summary>
    /// One shared yield instruction, reused by HandleSpeedForce on every step instead of allocating
    /// a new one.
    /// </summary>
    private WaitForFixedUpdate          m_WaitForFixedUpdate;
    /// <summary>
    /// Set only in race scenes by SetUpUI; while it is null, Update does no in-game work.
    /// </summary>
    private CRaceManager                m_RaceManager;
    private CSceneManager               m_SceneManager;
    private CSoundManager               m_SoundManager;

    /// <summary>
    /// Minimap dot sprites: green marks the player car and red marks the others.
    /// </summary>
    private Sprite                      m_RedSprite;
    private Sprite                      m_GreenSprite;
    private Sprite                      m_VolumeOnSprite;
    private Sprite                      m_VolumeOffSprite;
    private Sprite                      m_PauseGameSprite;
    private Sprite                      m_PlayGameSprite;
    //SELECT MODE
    private Sprite                      m_NormalSinglePlayerSprite;
    private Sprite                      m_SelectedSinglePlayerSprite;
    private Sprite                      m_NormalTimeTrialSprite;
    private Sprite                      m_SelectedTimeTrialSprite;
    private Sprite                      m_NormalChallengeSprite;
    private Sprite                      m_SelectedChallengeSprite;
    /// <summary>
    /// The player's car, whose state feeds the HUD and whose methods the control buttons call; it
    /// can be replaced through SetPlayerTarget.
    /// </summary>
    [Header( "Info target" )]
    [SerializeField]
    private CCarController              m_Target;
    [SerializeField]
    [Header( "MainMenu" )]
    private GameObject                  m_MainMenuPanel;
    [SerializeField]
    private Button                      m_NewGameButton;
    [SerializeField]
    private Button                      m_MoreGameButton;
    [SerializeField]
    private Button                      m_ExitButton;
    [SerializeField]
    private Button                      m_VolumeButton;
    [Header( "Select Car" )]
    [SerializeField]
    private GameObject                  m_SelectCarPanel;
    [SerializeField]
    private Button                      m_NextCarButton;
    [SerializeField]
    private Button                      m_BackCarButton;
    [SerializeField]
    private Image                       m_CarTopSpeedImage;
    [SerializeField]
    private Image                       m_CarAccelerationImage;
    [SerializeField]
    private Image                       m_CarHandlingImage;
    [SerializeField]
    private Image                       m_CarStrengthImage;
    [SerializeField]
    private Button                      m_NextSelectModeButton;
    [SerializeField]
    private Button                      m_BuyCarButton;
    [SerializeField]
    private Button                      m_BackMainMenuButton;
    [Header( "Select Mode" )]
    [SerializeField]
    private GameObject                  m_SelectModePanel;
    [SerializeField]
    private Button                      m_NextSelectMapButton;
    [SerializeField]
    private Button                      m_BackSelectCarButton;
    [SerializeField]
    private Button                      m_SinglePlayerModeButton;
    [SerializeField]
    private Button                      m_TimeTrialModeButton;
    [SerializeField]
    private Button                      m_ChallengeModeButton;
    [SerializeField]
    private Button                      m_MultiPlayerModeButton;
    [Header( "Select Map" )]
    [SerializeField]
    private GameObject                  m_SelectMapPanel;
    [SerializeField]
    private Button                      m_NextMapButton;
    [SerializeField]
    private Button                      m_BackMapButton;
    [SerializeField]
    private Button                      m_BackSelectModeButton;
    [SerializeField]
    private Button                      m_AlreadyPlayButton;
    [SerializeField]
    private Text                        m_MapDetailText;
    [SerializeField]
    private Image                       m_MapImage;
    [Header( "Car Control" )]
    [SerializeField]
    private GameObject                  m_PlayScenePanel;
    [SerializeField]
    private Text                        m_LapText;
    [SerializeField]
    private Text                        m_SpeedText;
    [SerializeField]
    private Text                        m_RankText;
    [SerializeField]
    private CUIButton                   m_TurnLeftButton;
    [SerializeField]
    private CUIButton                   m_TurnRightButton;
    [SerializeField]
    private CUIButton                   m_ThrottleButton;
    [SerializeField]
    private CUIButton                   m_BrakeButton;
    [SerializeField]
    private CUIButton                   m_ReversingButton;
    [SerializeField]
    private CUIButton                   m_NitroButton;
    [SerializeField]
    private CUIButton                   m_RocketButton;
    [SerializeField]
    private Image                       m_NitroBarImage;
    [SerializeField]
    private Image                       m_RocketImage;
    [SerializeField]
    private Button                      m_GameMainMenuButton;
    [SerializeField]
    private Button                      m_PauseGameButton;
    [SerializeField]
    private Text                        m_TimeRacingText;
    [Header( "Finish Race" )]
    [SerializeField]
    private GameObject                  m_FinishRacePanel;
    [SerializeField]
    private Text                        m_FinishRankText;
    [SerializeField]
    private Button                      m_AgainButton;
    [SerializeField]
    private Button                      m_ExitRaceButton;
    [SerializeField]
    private Text                        m_MissionText;
    [Header( "Loading" )]
    [SerializeField]
    private GameObject                  m_LoadingPanel;
    [SerializeField]
    private Image                       m_MaxLoadingProcessImage;
    [SerializeField]
    private Image                       m_LoadingProcessImage;
    [SerializeField]
    private Text                        m_LoadingText;
    [Header( "Ranking" )]
    [SerializeField]
    private GameObject                  m_RankPanel;
    /// <summary>
    /// Marker size range in pixels: the first value applies at the far limit of
    /// m_RankImageDistance, and the size grows as a racer gets closer.
    /// </summary>
    [SerializeField]
    [MinMaxRange( 10.0f, 200.0f )]
    private Vector2                     m_RankImageScale = new Vector2( 50.0f, 120.0f );
    /// <summary>
    /// Camera-to-racer distance band for rank markers; a racer nearer than x or farther than y gets
    /// a hidden marker.
    /// </summary>
    [SerializeField]
    [MinMaxRange( 1.0f, 500.0f )]
    private Vector2                     m_RankImageDistance = new Vector2( 1.0f, 100.0f );
    /// <summary>
    /// Range of extra screen height added above a racer, interpolated by distance in the same way
    /// as the scale.
    /// </summary>
    [SerializeField]
    [MinMaxRange( 1.0f, 100.0f )]
    private Vector2                     m_RankImageHeight = new Vector2( 1.0f, 30.0f );
    /// <summary>
    /// One marker per rank slot: index i follows the racer at rank i.
    /// </summary>
    [SerializeField]
    private Image[]                     m_RankImages;
    [Header( "MiniMap" )]
    [SerializeField]
    private RectTransform               m_MiniMapPanel;
    [SerializeField]
    private Image                       m_MiniMapBGImage;
    /// <summary>
    /// Minimap dots, filled in reverse order: index i shows the racer at rank GetMaxRacer() - 1 -
    /// i.
    /// </summary>
    [SerializeField]
    private Image[]                     m_MiniMapImages;
    /// <summary>
    /// Zoom factor for the minimap; at 1 the whole map spans the panel, and larger values spread
    /// positions so that some fall outside and are hidden.
    /// </summary>
    [SerializeField][Range(1.0f, 10.0f)]
    private float                       m_MiniMapScale = 1.0f;
    [Header( "Effect" )]
    [SerializeField]
    private Image                       m_SpeedForceImage;
    /// <summary>
    /// Seconds between the slower HUD and minimap refreshes in Update.
    /// </summary>
    private float                       m_TimeUpdateUIInterval = 0.1f;
    private float                       m_TimeUpdateUI;
    /// <summary>
    /// Marker size change per unit of distance, computed in Start; with the defaults (50..120 px
    /// over 100 units) it is 0.7.
    /// </summary>
    private float                       m_ScaleOffset;
    /// <summary>
    /// Marker height change per unit of distance; with the defaults (1..30 over 100 units) it is
    /// 0.29.
    /// </summary>
    private float                       m_HeightOffset;
    /// <summary>
    /// True while a speed-force fade has started; it blocks a second HandleSpeedForce until
    /// SetSpeedForceImage(false) clears it.
    /// </summary>
    private bool                        m_OnHandleEffect;

    void
    Awake()
    {
        // Any CUIManager that wakes up becomes the singleton, including one placed directly in a
        // scene, so a later instance replaces an earlier one.
        CUIManager.m_Instance = this;
    }

    void
    Start()
    {
        // Starting the throttle clock here delays the first slow HUD refresh by one interval.
        this.m_TimeUpdateUI = Time.time;
        // Divides each range by the far distance to get the slope used by UpdateRankImages; the
        // MinMaxRange attribute keeps that distance at 1 or more.
        float rankImageScaleDistance = this.m_RankImageScale.y - this.m_RankImageScale.x;
        this.m_ScaleOffset = rankImageScaleDistance / this.m_RankImageDistance.y;

        float rankImageHeightDistance = this.m_RankImageHeight.y - this.m_RankImageHeight.x;
        this.m_HeightOffset = rankImageHeightDistance / this.m_RankImageDistance.y;

        //THIS IS OPTIMIZE USE FIXEDUPDATE FOR SET UP
        this.m_WaitForFixedUpdate = new WaitForFixedUpdate();

        //LOAD ALL RESOURCE IMAGES
        this.m_ResourceObjects = Resources.LoadAll<Sprite>( "Images" );

        //GET SOUND MANAGER SINGLETON
        this.m_SoundManager = CSoundManager.GetInstance();

        //SETUP UI
        SetUpUI();
    }

    /// <summary>
    /// Runs only in race scenes. Markers move every frame to track the camera, and text and minimap
    /// are throttled; at 60 fps with a 0.1 s interval they refresh about every sixth frame.
    /// </summary>
    void
    Update()
    {
        if( this.m_RaceManager != null )
        {
            UpdateRankImages();
            if( Time.time - this.m_TimeUpdateUI > this.m_TimeUpdateUIInterval )
            {
                //UPDATE INGAME UI
                UpdatePlayerCarInfo();
                UpdateMiniMap();

                this.m_TimeUpdateUI = Time.time;
            }
        }
    }

    /// <summary>
    /// Shows the panel that matches the current scene. Scenes not listed show nothing and leave
    /// m_RaceManager null, so Update stays idle there.
    /// </summary>
    public void
    SetUpUI()
    {
        //GET SCENE MANAGER SINGLETON
        this.m_SceneManager = CSceneManager.GetInstance();
        CEnum.EScene currentScene = this.m_SceneManager.GetScene();

        switch( currentScene )
        {
        case CEnum.EScene.MainMenuScene:
            ShowMainMenuPanel( true );
            break;
        case CEnum.EScene.SelectCarScene:
            ShowSelectCarPanel( true );
            break;
        case CEnum.EScene.SelectModeScene:
            ShowSelectModePanel( true );
            break;
        case CEnum.EScene.SelectMapScene:
            ShowSelectMapPanel( true );
            break;
        case CEnum.EScene.Map1Scene:
        case CEnum.EScene.Map2Scene:
        case CEnum.EScene.Map3Scene:
            // Fetched before the panels are shown, because the pause handler, lap text and every
            // in-game update read it.
            this.m_RaceManager = CRaceManager.GetInstance();
            ShowCarControlPanel( true );
            ShowRankPanel( true );
            ShowMiniMapPanel( true );
            ShowFinishRacePanel( false );
            break;
        }
    }

    //UPDATE INGAME UI
    private void
    UpdateMiniMap()
    {
        if( this.m_RaceManager.FinishRace || !this.m_RaceManager.LoadingComplete )
        {
            return;
        }

        Vector3 targetScreenPosition = this.m_Target.transform.position;
        float miniMapPanelWidth = this.m_MiniMapPanel.sizeDelta.x;
        float miniMapPanelHeight = this.m_MiniMapPanel.sizeDelta.y;
        float halfMiniMapPanelWidth = miniMapPanelWidth / 2.0f;
        float halfMiniMapPanelHeight = miniMapPanelHeight / 2.0f;
        float miniMapWidth = miniMapPanelWidth * this.m_MiniMapScale;
        float miniMapHeight = miniMapPanelHeight * this.m_MiniMapScale;

        // Target position is computed here in the same way as the racer positions below.
        targetScreenPosition.x = ( ( this.m_Target.transform.position.x / CMapContainer.MapWidth ) * miniMapWidth ) - halfMiniMapPanelWidth;
        targetScreenPosition.y = ( ( this.m_Target.transform.position.z / CMapContainer.MapHeight ) * miniMapHeight ) - halfMiniMapPanelHeight;
        targetScreenPosition.z = 0.0f;

        // Slots beyond the racer count are hidden. With 4 racers and 6 images, images 4 and 5 are
        // hidden, image 3 shows rank 0 and image 0 shows rank 3.
        for( int i = this.m_MiniMapImages.Length - 1; i >= 0; --i )
        {
            Image image = this.m_MiniMapImages[i];

            if( i > this.m_RaceManager.GetMaxRacer() - 1 )
            {
                image.gameObject.SetActive( false );
                continue;
            }

            bool IsPlayerCar = false;
            Transform racerTransform = this.m_RaceManager.GetTransformByRank( this.m_RaceManager.GetMaxRacer() - 1 - i, ref IsPlayerCar );

            // A null transform leaves the dot as it was, neither moved nor hidden.
            if( racerTransform == null )
            {
                continue;
            }

            Vector3 racerScreenPosition = racerTransform.position;

            // World x/MapWidth gives 0..1 across the map, which is scaled to the minimap and
            // shifted by half the panel. With a 200-px panel, scale 1 and MapWidth 1000, x = 500
            // maps to 500/1000*200 - 100 = 0, the center.
            racerScreenPosition.x = ( ( racerTransform.position.x / CMapContainer.MapWidth ) * miniMapWidth ) - halfMiniMapPanelWidth;
            racerScreenPosition.y = ( ( racerTransform.position.z / CMapContainer.MapHeight ) * miniMapHeight ) - halfMiniMapPanelHeight;
            racerScreenPosition.z = 0.0f;

            image.transform.localPosition = racerScreenPosition;

            // Hides dots that land outside the panel rectangle, which happens when m_MiniMapScale
            // is above 1 or a racer is off the map bounds.
            if( image.transform.localPosition.x + halfMiniMapPanelWidth > miniMapPanelWidth || 
                image.transform.localPosition.y + halfMiniMapPanelHeight > miniMapPanelHeight ||
                image.transform.localPosition.x < -halfMiniMapPanelWidth || 
                image.transform.localPosition.y < -halfMiniMapPanelHeight )
            {
                image.gameObject.SetActive( false );
            }
            else
            {
                if( IsPlayerCar )
                {
                    image.sprite = this.m_GreenSprite;
                }
                else
                {
                    image.sprite = this.m_RedSprite;
                }

                image.gameObject.SetActive( true );
            }
        }
    }

    /// <summary>
    /// Converts the target car's zero-based lap and rank to one-based text and maps nitro from a
    /// 0..100 scale to fill: nitro 50 gives 0.5.
    /// </summary>
    private void
    UpdatePlayerCarInfo()
    {
        //UPDATE PLAYER CAR INFORMATION
        if( this.m_Target != null )
        {
            SetLapText( this.m_Target.GetLap() + 1 );
            SetRankText( this.m_Target.GetRank() + 1 );
            SetSpeedText( this.m_Target.GetSpeed() );
            SetNitroBarValue( this.m_Target.GetCurrentNitro() / 100.0f );
            SetRocketImage( this.m_Target.GetCurrentRocket(), this.m_Target.GetMaxRocket() );
        }
    }

    /// <summary>
    /// Places each rank marker above its racer on screen, then shows and sizes it by camera
    /// distance; all markers are hidden while the race loads or after it ends.
    /// </summary>
    private void
    UpdateRankImages()
    {
        if( this.m_RaceManager.FinishRace || !this.m_RaceManager.LoadingComplete )
        {
            for( int i = 0; i < this.m_RankImages.Length; ++i )
            {
                Image image = this.m_RankImages[i];
                image.gameObject.SetActive( false );
            }
            return; //FINISH RACE
        }

        for( int i = 0; i < this.m_RankImages.Length; ++i )
        {
            Image image = this.m_RankImages[i];

            if( i > this.m_RaceManager.GetMaxRacer() - 1 )
            {
                image.gameObject.SetActive( false );
                continue;
            }

            bool IsPlayerCar = false;
            Transform racerTransform = this.m_RaceManager.GetTransformByRank( i, ref IsPlayerCar );

            if( racerTransform == null )
            {
                continue;
            }

            Camera main = Camera.main;
            Vector3 toTargetVector3 = ( racerTransform.position - main.transform.position );
            // Squared distance is used for the range test, and its square root is used for the
            // size and height formulas.
            float distance = toTargetVector3.sqrMagnitude;
            Vector3 forawrd = main.transform.TransformDirection( Vector3.forward );
            Vector3 toOther = ( racerTransform.position - main.transform.position );
            // A negative dot product means the racer is behind the camera; WorldToScreenPoint
            // would still give a mirrored position, so the marker is hidden below.
            float dot = Vector3.Dot( forawrd, toOther );

            Vector3 screenPosition = main.WorldToScreenPoint( racerTransform.position );
            float sqrtDistance = Mathf.Sqrt( distance );
            // With the defaults, at distance 50: (100 - 1 - 50) * 0.29 + 1 + 1 = 16.21 pixels
            // above the racer.
            float percentageHeight = ( this.m_RankImageDistance.y - this.m_RankImageDistance.x - sqrtDistance ) * this.m_HeightOffset + this.m_RankImageHeight.x + this.m_RankImageDistance.x;
            // Moves halfway from the last height toward the new one each frame, which smooths out
            // jitter.
            screenPosition.y = Mathf.Lerp( image.transform.position.y, screenPosition.y + percentageHeight, 0.5f );

            image.transform.position = screenPosition;

            // Shows the marker only for 1 < distance < 100 with the defaults, compared squared to
            // avoid a square root; hidden markers are reset to the panel origin.
            if( distance <= this.m_RankImageDistance.x * this.m_RankImageDistance.x || 
                distance >= this.m_RankImageDistance.y * this.m_RankImageDistance.y ||
                dot < 0.0f )
            {
                image.gameObject.SetActive( false );
                image.rectTransform.localPosition = Vector3.zero;
            }
            else
            {
                image.gameObject.SetActive( true );
                // With the defaults, at distance 50: 49 * 0.7 + 50 + 1 = 85.3, so the marker is an
                // 85.3-pixel square; nearer racers get bigger markers.
                float percentageScale = ( this.m_RankImageDistance.y - this.m_RankImageDistance.x - sqrtDistance ) * this.m_ScaleOffset + this.m_RankImageScale.x + this.m_RankImageDistance.x;

                Vector2 size = image.rectTransform.sizeDelta;
                size.x = percentageScale;
                size.y = percentageScale;
                image.rectTransform.sizeDelta= size;
            }
        }
    }

    /// <summary>
    /// Switches the race HUD to the results view. The rank panel is not hidden here;
    /// UpdateRankImages hides its markers once FinishRace is set.
    /// </summary>
    public void
    ShowFinishRaceInfo( string rankText, bool completeMission )
    {
        ShowFinishRacePanel( true );
        ShowCarControlPanel( false );
        ShowMiniMapPanel( false );
        SetFinishRankText( rankText );
        SetMissionText( completeMission ? "Mission Complete" : "Mission Fail" );
    }

    //SHOW UI PANEL
    public void
    ShowMainMenuPanel( bool value )
    {
        this.m_MainMenuPanel.SetActive( value );

        if( value )
        {
            // The volume sprites are loaded only here, so SetVolumeImage and ShowRankPanel show a
            // null sprite until the main menu has been shown.
            this.m_VolumeOnSprite = GetResourceSprite( "volume_on" );
            this.m_VolumeOffSprite = GetResourceSprite( "volume_off" );

            // The volume preference is stored as an int under PLAYER_VOLUMN, where 1 means on; a
            // missing key counts as on.
            bool valuePlay = PlayerPrefs.GetInt( "PLAYER_VOLUMN", 1 ) == 1;
            SetVolumeImage( valuePlay );

            this.m_NewGameButton.onClick.RemoveAllListeners();
            this.m_NewGameButton.onClick.AddListener( () =>
            {
                this.m_SceneManager.LoadSceneAsync( CEnum.EScene.SelectCarScene );
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_MoreGameButton.onClick.RemoveAllListeners();
            this.m_MoreGameButton.onClick.AddListener( () =>
            {
                Application.OpenURL( "https://play.google.com/store/apps/developer?id=SampleStudio" );
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_ExitButton.onClick.RemoveAllListeners();
            this.m_ExitButton.onClick.AddListener( () =>
            {
                this.m_SoundManager.PlayButtonSound();
                Application.Quit();
            } );

            this.m_VolumeButton.onClick.RemoveAllListeners();
            this.m_VolumeButton.onClick.AddListener( () =>
            {
                // ChangeVolumn flips the stored value and returns the new state, and the button
                // icon is updated to match it; PlayBGSound then runs after the change.
                SetVolumeImage( ChangeVolumn() );
                this.m_SoundManager.PlayButtonSound();
                this.m_SoundManager.PlayBGSound();
            } );
        }
    }

    /// <summary>
    /// Sets the four stat bars to left-to-right horizontal fills starting empty, shows the current
    /// car, and wires car browsing, buying and navigation.
    /// </summary>
    public void
    ShowSelectCarPanel( bool value )
    {
        this.m_SelectCarPanel.SetActive( value );

        if( value )
        {
            this.m_CarTopSpeedImage.type = Image.Type.Filled;
            this.m_CarTopSpeedImage.fillMethod = Image.FillMethod.Horizontal;
            this.m_CarTopSpeedImage.fillOrigin = (int)Image.OriginHorizontal.Left;
            this.m_CarTopSpeedImage.fillAmount = 0.0f;

            this.m_CarAccelerationImage.type = Image.Type.Filled;
            this.m_CarAccelerationImage.fillMethod = Image.FillMethod.Horizontal;
            this.m_CarAccelerationImage.fillOrigin = (int)Image.OriginHorizontal.Left;
            this.m_CarAccelerationImage.fillAmount = 0.0f;

            this.m_CarHandlingImage.type = Image.Type.Filled;
            this.m_CarHandlingImage.fillMethod = Image.FillMethod.Horizontal;
            this.m_CarHandlingImage.fillOrigin = (int)Image.OriginHorizontal.Left;
            this.m_CarHandlingImage.fillAmount = 0.0f;

            this.m_CarStrengthImage.type = Image.Type.Filled;
            this.m_CarStrengthImage.fillMethod = Image.FillMethod.Horizontal;
            this.m_CarStrengthImage.fillOrigin = (int)Image.OriginHorizontal.Left;
            this.m_CarStrengthImage.fillAmount = 0.0f;

            // Runs after the fill setup so that the bars take the car's values and not the zero
            // reset.
            UpdateCarSelected();

            this.m_NextCarButton.onClick.RemoveAllListeners();
            this.m_NextCarButton.onClick.AddListener( () =>
            {
                CSelectCarController.Instance.Next();
                UpdateCarSelected();
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_BackCarButton.onClick.RemoveAllListeners();
            this.m_BackCarButton.onClick.AddListener( () =>
            {
                CSelectCarController.Instance.Back();
                UpdateCarSelected();
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_NextSelectModeButton.onClick.RemoveAllListeners();
            this.m_NextSelectModeButton.onClick.AddListener( () =>
            {
                // The static field keeps the chosen car index after the scene change so the race
                // setup can read it.
                CRaceManager.SelectedCarIndex = CSelectCarController.Instance.GetCurrentCarIndex();
                this.m_SceneManager.LoadSceneAsync( CEnum.EScene.SelectModeScene );
                this.m_SoundManager.PlayButtonSound();
            } );

            // Loads the owned-purchase inventory before any purchase, so CheckCarBought can
            // reflect owned cars.
            IAPManager.Instance.LoadInventoryIAP();
            this.m_BuyCarButton.onClick.RemoveAllListeners();
            this.m_BuyCarButton.onClick.AddListener( () =>
            {
                // Buys the current car by its Id; only a successful result saves the car under the
                // purchase's ProductId, reloads the inventory and refreshes, which swaps Buy for
                // Next.
                IAPManager.Instance.PurchaseIAP( CSelectCarController.Instance.GetCurrentCar().Id, (IAPCrossResult result, Purchase purchase) =>
                    {
                        if( result.IsSuccess )
                        {
                            CSelectCarController.Instance.SaveCar( purchase.ProductId );
                            IAPManager.Instance.LoadInventoryIAP();
                            UpdateCarSelected();
                        }
                    } );
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_BackMainMenuButton.onClick.RemoveAllListeners();
            this.m_BackMainMenuButton.onClick.AddListener( () =>
            {
                this.m_SceneManager.LoadSceneAsync( CEnum.EScene.MainMenuScene );
                this.m_SoundManager.PlayButtonSound();
            } );
        }
    }

    public void
    ShowSelectModePanel( bool value )
    {
        this.m_SelectModePanel.SetActive( value );

        if( value )
        {
            // Each time the panel opens, the mode is reset to SinglePlayer, and only a tap on a
            // mode button changes it. The mode sprites are loaded first because the handlers swap
            // between them.
            CRaceManager.SelectedMode = CEnum.EMode.SinglePlayer;
            this.m_NormalSinglePlayerSprite = GetResourceSprite( "signle_normal" );
            this.m_SelectedSinglePlayerSprite = GetResourceSprite( "signle_selection" );
            this.m_NormalTimeTrialSprite = GetResourceSprite( "time_trial_normal" );
            this.m_SelectedTimeTrialSprite = GetResourceSprite( "time_trial_selection" );
            this.m_NormalChallengeSprite = GetResourceSprite( "challenges_normal" );
            this.m_SelectedChallengeSprite = GetResourceSprite( "challenges_selection" );

            this.m_SinglePlayerModeButton.onClick.RemoveAllListeners();
            // Each mode handler shows its own button as selected and the other two as normal, so
            // exactly one looks chosen, and it records the mode statically for the race.
            this.m_SinglePlayerModeButton.onClick.AddListener( () =>
            {
                this.m_SinglePlayerModeButton.image.sprite = this.m_SelectedSinglePlayerSprite;
                this.m_TimeTrialModeButton.image.sprite = this.m_NormalTimeTrialSprite;
                this.m_ChallengeModeButton.image.sprite = this.m_NormalChallengeSprite;
                CRaceManager.SelectedMode = CEnum.EMode.SinglePlayer;
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_TimeTrialModeButton.onClick.RemoveAllListeners();
            this.m_TimeTrialModeButton.onClick.AddListener( () =>
            {
                this.m_SinglePlayerModeButton.image.sprite = this.m_NormalSinglePlayerSprite;
                this.m_TimeTrialModeButton.image.sprite = this.m_SelectedTimeTrialSprite;
                this.m_ChallengeModeButton.image.sprite = this.m_NormalChallengeSprite;
                CRaceManager.SelectedMode = CEnum.EMode.TimeTrial;
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_ChallengeModeButton.onClick.RemoveAllListeners();
            this.m_ChallengeModeButton.onClick.AddListener( () =>
            {
                this.m_SinglePlayerModeButton.image.sprite = this.m_NormalSinglePlayerSprite;
                this.m_TimeTrialModeButton.image.sprite = this.m_NormalTimeTrialSprite;
                this.m_ChallengeModeButton.image.sprite = this.m_SelectedChallengeSprite;
                CRaceManager.SelectedMode = CEnum.EMode.Challenge;
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_MultiPlayerModeButton.onClick.RemoveAllListeners();
            // The multiplayer button only plays the click sound; it does not change the selected
            // mode.
            this.m_MultiPlayerModeButton.onClick.AddListener( () =>
            {
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_BackSelectCarButton.onClick.RemoveAllListeners();
            this.m_BackSelectCarButton.onClick.AddListener( () =>
            {
                this.m_SceneManager.LoadSceneAsync( CEnum.EScene.SelectCarScene );
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_NextSelectMapButton.onClick.RemoveAllListeners();
            this.m_NextSelectMapButton.onClick.AddListener( () =>
            {
                this.m_SceneManager.LoadSceneAsync( CEnum.EScene.SelectMapScene );
                this.m_SoundManager.PlayButtonSound();
            } );
        }
    }

    public void
    ShowSelectMapPanel( bool value )
    {
        this.m_SelectMapPanel.SetActive( value );

        if( value )
        {
            // Called first so that CRaceManager.SelectedScene holds the shown map before Play can
            // be pressed.
            UpdateMapSelected();

            this.m_NextMapButton.onClick.RemoveAllListeners();
            this.m_NextMapButton.onClick.AddListener( () =>
            {
                CSelectMapController.Instance.Next();
                UpdateMapSelected();
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_BackMapButton.onClick.RemoveAllListeners();
            this.m_BackMapButton.onClick.AddListener( () =>
            {
                CSelectMapController.Instance.Back();
                UpdateMapSelected();
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_AlreadyPlayButton.onClick.RemoveAllListeners();
            this.m_AlreadyPlayButton.onClick.AddListener( () =>
            {
                // Shows the loading panel at 0% before the async load starts, so the old map panel
                // is never left visible during loading.
                this.m_SelectMapPanel.SetActive( false );
                this.m_LoadingPanel.SetActive( true );
                SetLoadingImageProcess( 0.0f, 0.0f );
                // Loads the scene stored by UpdateMapSelected for the map currently shown.
                this.m_SceneManager.LoadSceneAsync( CRaceManager.SelectedScene );
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_BackSelectModeButton.onClick.RemoveAllListeners();
            this.m_BackSelectModeButton.onClick.AddListener( () =>
            {
                this.m_SceneManager.LoadSceneAsync( CEnum.EScene.SelectModeScene );
                this.m_SoundManager.PlayButtonSound();
            } );
        }
    }

    /// <summary>
    /// Resets both loading bars to empty left-to-right fills; SetLoadingImageProcess then moves
    /// them.
    /// </summary>
    public void
    ShowLoadingPanel( bool value )
    {
        this.m_LoadingPanel.SetActive( value );

        if( value )
        {
            this.m_LoadingProcessImage.type = Image.Type.Filled;
            this.m_LoadingProcessImage.fillMethod = Image.FillMethod.Horizontal;
            this.m_LoadingProcessImage.fillOrigin = (int)Image.OriginHorizontal.Left;
            this.m_LoadingProcessImage.fillAmount = 0.0f;

            this.m_MaxLoadingProcessImage.type = Image.Type.Filled;
            this.m_MaxLoadingProcessImage.fillMethod = Image.FillMethod.Horizontal;
            this.m_MaxLoadingProcessImage.fillOrigin = (int)Image.OriginHorizontal.Left;
            this.m_MaxLoadingProcessImage.fillAmount = 0.0f;
        }
    }

    public void
    ShowFinishRacePanel( bool value )
    {
        this.m_FinishRacePanel.SetActive( value );

        if( value )
        {
            this.m_AgainButton.onClick.RemoveAllListeners();
            this.m_AgainButton.onClick.AddListener( () =>
            {
                // Reloads the scene currently active, which restarts the same race.
                this.m_SceneManager.LoadSceneAsync( this.m_SceneManager.GetScene() );
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_ExitRaceButton.onClick.RemoveAllListeners();
            this.m_ExitRaceButton.onClick.AddListener( () =>
            {
                this.m_SceneManager.LoadSceneAsync( CEnum.EScene.MainMenuScene );
                this.m_SoundManager.PlayButtonSound();
            } );
        }
    }

    public void
    ShowCarControlPanel( bool value )
    {
        this.m_PlayScenePanel.SetActive( value );

        // Each control handler is cleared by assigning null before +=, so calling this again
        // replaces the old handlers instead of adding more.
        if( value )
        {
            this.m_TurnLeftButton.OnButtonDown = null;
            this.m_TurnLeftButton.OnButtonDown += () =>
            {
                this.m_Target.TurnLeft();
            };
            this.m_TurnLeftButton.OnButtonUp = null;
            this.m_TurnLeftButton.OnButtonUp += () =>
            {
                this.m_Target.ResetTurnLeftRight();
            };

            this.m_TurnRightButton.OnButtonDown = null;
            this.m_TurnRightButton.OnButtonDown += () =>
            {
                this.m_Target.TurnRight();
            };
            this.m_TurnRightButton.OnButtonUp = null;
            this.m_TurnRightButton.OnButtonUp += () =>
            {
                this.m_Target.ResetTurnLeftRight();
            };

            this.m_ThrottleButton.OnButtonDown = null;
            this.m_ThrottleButton.OnButtonDown += () =>
            {
                this.m_Target.Throttle();
            };
            this.m_ThrottleButton.OnButtonUp = null;
            this.m_ThrottleButton.OnButtonUp += () =>
            {
                this.m_Target.UnThrottle();
            };

            this.m_ReversingButton.OnButtonDown = null;
            this.m_ReversingButton.OnButtonDown += () =>
            {
                this.m_Target.Reversing();
            };
            this.m_ReversingButton.OnButtonUp = null;
            this.m_ReversingButton.OnButtonUp += () =>
            {
                // Releasing reverse calls the same UnThrottle as releasing throttle.
                this.m_Target.UnThrottle();
            };

            this.m_BrakeButton.OnButtonDown = null;
            this.m_BrakeButton.OnButtonDown += () =>
            {
                this.m_Target.Brake();
            };
            this.m_BrakeButton.OnButtonUp = null;
            this.m_BrakeButton.OnButtonUp += () =>
            {
                this.m_Target.UnBrake();
            };

            this.m_NitroButton.OnButtonDown = null;
            this.m_NitroButton.OnButtonDown += () =>
            {
                this.m_Target.PushNitro( true );
            };
            this.m_NitroButton.OnButtonUp = null;
            this.m_NitroButton.OnButtonUp += () =>
            {
                this.m_Target.PushNitro( false );
            };

            // The rocket fires once per click, while the other controls act on press and release.
            this.m_RocketButton.onClick.RemoveAllListeners();
            this.m_RocketButton.onClick.AddListener( () =>
            {
                this.m_Target.SpawnRocket();
            } );

            this.m_NitroBarImage.type = Image.Type.Filled;
            this.m_NitroBarImage.fillMethod = Image.FillMethod.Horizontal;
            this.m_NitroBarImage.fillOrigin = (int)Image.OriginHorizontal.Left;
            this.m_NitroBarImage.fillAmount = 0.0f;

            // The rocket gauge fills vertically from origin 0, the bottom edge in Unity's vertical
            // fill.
            this.m_RocketImage.type = Image.Type.Filled;
            this.m_RocketImage.fillMethod = Image.FillMethod.Vertical;
            this.m_RocketImage.fillOrigin = 0;
            this.m_RocketImage.fillAmount = 0.0f;

            // Minimap dot sprites are loaded here because race scenes never show the main menu
            // panel.
            this.m_RedSprite = GetResourceSprite( "red" );
            this.m_GreenSprite = GetResourceSprite( "green" );

            this.m_PauseGameSprite = GetResourceSprite( "pause game" );
            this.m_PlayGameSprite = GetResourceSprite( "play game" );

            this.m_GameMainMenuButton.onClick.RemoveAllListeners();
            this.m_GameMainMenuButton.onClick.AddListener( () =>
            {
                this.m_SceneManager.LoadSceneAsync( CEnum.EScene.MainMenuScene );
                this.m_SoundManager.PlayButtonSound();
            } );

            this.m_PauseGameButton.onClick.RemoveAllListeners();
            this.m_PauseGameButton.onClick.AddListener( () =>
            {
                // Toggles pause, then picks the icon from the new state: the play icon while
                // paused and the pause icon while running.
                this.m_RaceManager.SetPause( !this.m_RaceManager.GetPause() );
                this.m_PauseGameButton.image.sprite = this.m_RaceManager.GetPause() ? this.m_PlayGameSprite : this.m_PauseGameSprite;
                this.m_SoundManager.PlayButtonSound();
            } );
        }
    }

    public void
    ShowRankPanel( bool value )
    {
        this.m_RankPanel.SetActive( value );

        if( value )
        {
            this.m_VolumeButton.image.sprite = this.m_VolumeOnSprite;
        }
        else
        {
            this.m_VolumeButton.image.sprite = this.m_VolumeOffSprite;
        }
    }

    public void
    ShowMiniMapPanel( bool value )
    {
        this.m_MiniMapPanel.gameObject.SetActive( value );

        // Sets the minimap background from the current scene each time the panel is shown.
        if( value )
        {
            SetMiniMap( this.m_SceneManager.GetScene() );
        }
    }

    //EFFECT
    private System.Collections.IEnumerator
    HandleSpeedForce()
    {
        // A fade has already started and has not been cleared by SetSpeedForceImage(false), so
        // nothing restarts.
        if( this.m_OnHandleEffect == true )
        {
            yield break;
        }

        this.m_OnHandleEffect = true;

        float waiting= 0.0f;

        while( waiting < 3.0f )
        {
            waiting += Time.deltaTime;
            Color color = this.m_SpeedForceImage.color;
            color.a = waiting / 3.0f;
            this.m_SpeedForceImage.color = color;

            yield return this.m_WaitForFixedUpdate;
        }
    }

    /// <summary>
    /// Flips the stored volume flag, saves it at once so it survives a restart, and returns the new
    /// state: a stored 1 becomes 0 and the method returns false.
    /// </summary>
    private bool
    ChangeVolumn()
    {
        bool value = PlayerPrefs.GetInt( "PLAYER_VOLUMN", 1 ) == 1;
        PlayerPrefs.SetInt( "PLAYER_VOLUMN", value ? 0 : 1 );
        PlayerPrefs.Save();

        return !value;
    }

    /// <summary>
    /// Shows the current car's stats as fractions of fixed maxima: top speed over 220 and the
    /// others over 100, so a top speed of 165 fills 0.75. A bought car shows the Next button and
    /// hides Buy; an unbought car does the reverse.
    /// </summary>
    private void
    UpdateCarSelected()
    {
        CSelectCarController selectCarController = CSelectCarController.Instance;
        CCarData car = selectCarController.GetCurrentCar();
        this.m_CarTopSpeedImage.fillAmount = car.TopSpeed / 220.0f;
        this.m_CarAccelerationImage.fillAmount = car.Acceleration / 100.0f;
        this.m_CarHandlingImage.fillAmount = car.Handling / 100.0f;
        this.m_CarStrengthImage.fillAmount = car.Strength / 100.0f;

        bool value = selectCarController.CheckCarBought( selectCarController.GetCurrentCarIndex() );
        this.m_NextSelectModeButton.gameObject.SetActive( value );
        this.m_BuyCarButton.gameObject.SetActive( !value );
    }

    /// <summary>
    /// Shows the current map's text and image. The &lt;br&gt; markers in its description become
    /// line breaks, and the map's scene is stored for the Play button.
    /// </summary>
    private void
    UpdateMapSelected()
    {
        CMapData map = CSelectMapController.Instance.GetCurrentMap();
        this.m_MapDetailText.text = map.Description.Replace( "<br>", "\n" );
        this.m_MapImage.sprite = map.MapImage;
        CRaceManager.SelectedScene = map.Scene;
    }

    //Getter&Setter
    public void
    SetVolumeImage( bool value )
    {
        if( value )
        {
            this.m_VolumeButton.image.sprite = this.m_VolumeOnSprite;
        }
        else
        {
            this.m_VolumeButton.image.sprite = this.m_VolumeOffSprite;
        }
    }

    /// <summary>
    /// Sets the minimap background for the three race scenes; any other scene leaves the current
    /// sprite.
    /// </summary>
    public void
    SetMiniMap( CEnum.EScene scene )
    {
        switch( scene )
        {
        case CEnum.EScene.Map1Scene:
            this.m_MiniMapBGImage.sprite = GetResourceSprite( "MiniMap1" );
            break;
        case CEnum.EScene.Map2Scene:
            this.m_MiniMapBGImage.sprite = GetResourceSprite( "MiniMap2" );
            break;
        case CEnum.EScene.Map3Scene:
            this.m_MiniMapBGImage.sprite = GetResourceSprite( "MiniMap3" );
            break;
        }
    }

    /// <summary>
    /// Linear search by sprite name that returns the first match, or null when none matches. It
    /// needs Start to have loaded m_ResourceObjects.
    /// </summary>
    public Sprite
    GetResourceSprite( string name )
    {
        for( int i = 0; i < this.m_ResourceObjects.Length; ++i )
        {
            Sprite temp = this.m_ResourceObjects[i];

            if( temp.name == name )
            {
                return temp;
            }
        }

        return null;
    }

    /// <summary>
    /// Showing the overlay starts the fade, which is ignored while one has already started; hiding
    /// it clears the flag so the next show fades again.
    /// </summary>
    public void
    SetSpeedForceImage( bool value )
    {
        if( value )
        {
            this.m_SpeedForceImage.gameObject.SetActive( true );
            StartCoroutine( HandleSpeedForce() );
        }
        else
        {
            this.m_SpeedForceImage.gameObject.SetActive( false );
            this.m_OnHandleEffect = false;
        }
    }

    /// <summary>
    /// Sets both bars; the percentage text follows maxValue, truncated, so 0.456 shows 45%.
    /// </summary>
    public void
    SetLoadingImageProcess( float value, float maxValue )
    {
        this.m_MaxLoadingProcessImage.fillAmount = maxValue;
        this.m_LoadingProcessImage.fillAmount = value;
        this.m_LoadingText.text = ( (int)(maxValue * 100.0f) ).ToString() + "%";
    }

    public void
    SetFinishRankText( string value )
    {
        this.m_FinishRankText.text = value;
    }

    public void
    SetMissionText( string value )
    {
        this.m_MissionText.text = value;
    }

    //PLAYER CAR INFORMATION
    public void
    SetPlayerTarget( CCarController target )
    {
        this.m_Target = target;
    }

    /// <summary>
    /// The maximum lap comes from m_RaceManager, so this works only in race scenes: lap 2 of 3
    /// shows Lap 2 / 3.
    /// </summary>
    public void
    SetLapText( int lap )
    {
        this.m_LapText.text = string.Format( "Lap {0} / {1}", lap, this.m_RaceManager.GetMaxLap() );
    }

    public void
    SetRankText( int rank )
    {
        this.m_RankText.text = "Rank " + rank;
    }

    /// <summary>
    /// Fills by the fraction of rockets left: 1 of 3 fills a third of the gauge.
    /// </summary>
    public void
    SetRocketImage( float current, float max )
    {
        this.m_RocketImage.fillAmount = current / max;
    }

    /// <summary>
    /// Custom format with one decimal place: 87.26 shows 87.3 kh.
    /// </summary>
    public void
    SetSpeedText( float speed )
    {
        this.m_SpeedText.text = speed.ToString( "###.0" ) + " kh";
    }

    /// <summary>
    /// Moves the bar halfway toward the target each call, which eases the change: going from 0
    /// toward 1 gives 0.5, then 0.75, then 0.875 on successive refreshes.
    /// </summary>
    public void
    SetNitroBarValue( float nitro )
    {
        this.m_NitroBarImage.fillAmount = Mathf.Lerp( this.m_NitroBarImage.fillAmount, nitro, 0.5f );
    }

    /// <summary>
    /// Splits the seconds into whole minutes and leftover seconds, each padded to two digits: 125.7
    /// s gives 02:05.
    /// </summary>
    public void
    SetTimeRacingText( float time )
    {
        int r = (int)( time % 60f );
        int m = (int)( time / 60f );

        this.m_TimeRacingText.text = string.Format( "{0:D2}:{1:D2}", m, r );
    }
}
