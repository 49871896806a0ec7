/*
 * Runs one race in the active scene. Start picks the racer count, laps and time limit from the
 * static mode selection, then a chain of coroutines loads the map, the AI cars, the player car and
 * a pool of effects; each one's completion callback starts the next, and all of them report to one
 * loading bar. Once LoadingComplete is set, Update re-sorts the racers into rank order every
 * frame, checks the mode's finish rule and applies pause through the time scale. Other scripts
 * reach it through the lazy Instance to take pooled effects by name, read ranks and trigger the
 * crash fade.
 */
using System.Collections;
using System.Collections.Generic;
using ObjectPool;
using UnityEngine;
using UnityEngine.Networking;
using AI.AI_Smart;

public class CRaceManager : NetworkBehaviour {
    private static CRaceManager m_Instance;
    private static object m_SingletonObject = new object();
    /// <summary>
    /// These are static, so values written here outlive any one instance. Start and
    /// CalculateMission read SelectedMode, and CreateCar uses SelectedCarIndex as an index into
    /// m_Cars.
    /// </summary>
    public static int SelectedCarIndex = 0;
    public static CEnum.EMode SelectedMode = CEnum.EMode.Challenge;
    public static CEnum.EScene SelectedScene = CEnum.EScene.Map1Scene;
    public static CRaceManager Instance {
        get {
            lock (m_SingletonObject) {
                if (m_Instance == null) {
                    GameObject prefab = Instantiate(Resources.Load<GameObject>("Prefabs/RaceManager"));
                    m_Instance = prefab.GetComponent<CRaceManager>();
                }
                return m_Instance;
            }
        }
    }
    public static CRaceManager GetInstance() {
        return Instance;
    }

    [Header("Map Info :")]
    [SerializeField] private CMapContainer m_MapContainer;
    [Header("Racer Info :")]
    [Range(1, 8)] [SerializeField] private int m_MaxRacer = 3;
    [Range(1, 10)] [SerializeField] private int m_MapLap = 1;
    /// <summary>
    /// This is the time limit in seconds, compared with m_CurrentTime in SinglePlayer and
    /// TimeTrial; the other modes set it to 9999.
    /// </summary>
    [SerializeField] private float m_MapTime = 300;
    public bool    LoadingComplete;
    public bool    FinishRace;
    public bool    OnPause;
    [SerializeField] private string[]        m_Cars;
    [SerializeField] private string[]        m_Effects;
    [SerializeField] private SAICSmartAICar  m_Player;
    /// <summary>
    /// Holds the racers in rank order, with index 0 leading. CalculateRank reorders it in place
    /// every frame, while m_ListCarRacing keeps creation order.
    /// </summary>
    [SerializeField] private SAICSmartAICar[] m_IndexCarRacing;
    private SAICSmartAICar[] m_ListCarRacing;
    private BWEffect         m_BWEffect;
    private CStartPointsContainer      m_StartPointsContainer;
    private SAICWaypointsContainer      m_WayPointsContainer;
    private CUIManager                 m_UIManager;
    private CSceneManager              m_SceneManager;
    private CCameraSmoothFollow        m_Camera;
    private float                      m_MaxProcessing;
    private float                      m_CurrentTime;
    private Dictionary<string, ObjectPool<CEffectBehaviour>> m_ObjectPool;
    /// <summary>
    /// Cached so that every coroutine yield reuses one instance instead of allocating a new one.
    /// </summary>
    private WaitForFixedUpdate         m_WaitForFixedUpdate = new WaitForFixedUpdate();

    void Awake() {
        m_Instance = this;
        // Keeps the screen from dimming while the race runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Both the player's SelectedCarIndex and the AI picks index this list, so its order and
        // length bound those indices.
        m_Cars = new string[] { "Prefabs/Car/FireFighter", "Prefabs/Car/Truck", "Prefabs/Car/IceCream", "Prefabs/Car/Taxi", "Prefabs/Car/Vidanja", "Prefabs/Car/Hearse" };
        m_Effects = new string[] { "Prefabs/Effect/IceCreamRocket" };
    }
    void Start() {
        // Casting Ticks to int keeps only the low 32 bits, so the seed differs between runs. It
        // drives the AI car choice in CreateCars.
        Random.seed = (int)System.DateTime.Now.Ticks;
        m_UIManager = CUIManager.GetInstance();
        m_SceneManager = CSceneManager.GetInstance();
        m_Camera = CCameraSmoothFollow.Instance;
        // Each mode fixes the racer count, laps and time limit. Modes not listed, such as
        // MultiPlayer, take the Challenge values.
        switch (SelectedMode) {
            case CEnum.EMode.SinglePlayer: {
                    m_MaxRacer = 4;
                    m_MapLap = 1;
                    m_CurrentTime = 0;
                    m_MapTime = 180;
                    break;
                }
            case CEnum.EMode.TimeTrial: {
                    m_MaxRacer = 4;
                    m_MapLap = 2;
                    m_CurrentTime = 0;
                    m_MapTime = 300;
                    break;
                }
            case CEnum.EMode.Challenge: {
                    m_MaxRacer = 8;
                    m_MapLap = 3;
                    m_CurrentTime = 0;
                    m_MapTime = 9999;
                    break;
                }
            default: {
                    m_MaxRacer = 8;
                    m_MapLap = 3;
                    m_CurrentTime = 0;
                    m_MapTime = 9999;
                    break;
                }
        }
        // Sized so the overall progress value ends at exactly 1. The map reports up to 1, the AI
        // cars up to m_MaxRacer - 1, the player car about m_MaxRacer + 1, and the last of the 16
        // effects m_MaxRacer + 17. With 8 racers that is 25 of 25.
        m_MaxProcessing = m_MaxRacer + 1 + 16f;
        m_UIManager.ShowLoadingPanel(true);
        // Starts the loading chain, which continues through OnCompleteLoadingMap,
        // OnCompleteLoadingCars, OnCompleteLoadingCarPlayer and OnCompleteLoadingEffect in that
        // order.
        StartCoroutine(CreateMap(OnLoadingProcessing, OnCompleteLoadingMap));
    }
    private void Update() {
        // Nothing below runs until OnCompleteLoadingEffect sets LoadingComplete, so ranking never
        // meets the car array slots that are still empty during loading.
        if (!LoadingComplete) return;
        CalculateRank();
        CalculateMission();
        // Pause is reapplied every frame, so SetPause takes effect on the next Update. A time
        // scale of 0 also freezes the Time.deltaTime countdowns.
        if (OnPause) Time.timeScale = 0;
        else Time.timeScale = 1;
    }
    /// <summary>
    /// Orders m_IndexCarRacing leader-first, one slot at a time. The car sitting at slot i is
    /// swapped with any later car that has at least as many laps and has passed more waypoints, or
    /// the same count and the distance test below. The car left at i then gets rank i, counted from
    /// 0. Example: A sits at slot 0 with lap 1 and 10 waypoints, and B comes later with lap 1 and
    /// 12 waypoints, so B moves to slot 0.
    /// </summary>
    private void CalculateRank() {
        for (int i = 0; i < m_IndexCarRacing.Length; ++i) {
            for (int j = i + 1; j < m_IndexCarRacing.Length; ++j) {
                SAICSmartAICar currpos = m_IndexCarRacing[i];
                SAICSmartAICar comppos = m_IndexCarRacing[j];
                if(currpos.GetLap() <= comppos.GetLap()) {
                    if (currpos.GetTotalWaypointPass() < comppos.GetTotalWaypointPass()) { // xe sau pass nhieu waypoint hon
                        SAICSmartAICar temp = m_IndexCarRacing[i];           
                        m_IndexCarRacing[i] = m_IndexCarRacing[j];           
                        m_IndexCarRacing[j] = temp;
                    }
                    else if(currpos.GetTotalWaypointPass() == comppos.GetTotalWaypointPass() && currpos.GetDistanceWayPoint(currpos.GetCurrentWayPoint()) >= comppos.GetDistanceWayPoint(currpos.GetCurrentWayPoint())) {
                        SAICSmartAICar temp = m_IndexCarRacing[i];
                        m_IndexCarRacing[i] = m_IndexCarRacing[j];
                        m_IndexCarRacing[j] = temp;
                    }
                }
                
            }
            m_IndexCarRacing[i].SetRank(i);
        }
    }
    /// <summary>
    /// Applies the selected mode's finish rule once per frame, and FinishRace lets OnCompleteRace
    /// fire only once. Ranks are 0-based, so GetRank() == 0 means first place and &lt; 3 means the
    /// top three.
    /// </summary>
    private void CalculateMission() {
        switch (SelectedMode) {
            case CEnum.EMode.SinglePlayer: {
                    // The clock keeps counting after the finish. Once FinishRace is set the first
                    // test fails, and the else branch keeps updating the time text.
                    m_CurrentTime += Time.deltaTime;
                    if (m_Player.GetLap() == m_MapLap && !FinishRace) {
                        FinishRace = true;
                        // A win needs both the time limit and first place. For example, 170 s at
                        // rank 0 passes under the 180 s SinglePlayer limit.
                        OnCompleteRace(m_CurrentTime <= m_MapTime && m_Player.GetRank() == 0);
                    }
                    else { 
                        m_UIManager.SetTimeRacingText(m_CurrentTime);
                    }
                    break;
                }
            case CEnum.EMode.Challenge: {
                    if (m_Player.GetLap() == m_MapLap && !FinishRace) {
                        FinishRace = true;
                        OnCompleteRace(m_Player.GetRank() < 3);
                    }
                    // Shows the finish marker from the third-last waypoint on, once the lap count
                    // is at least m_MapLap - 1. With 3 laps and 40 waypoints, that is waypoint 37
                    // onward once the lap count reaches 2.
                    if (m_Player.GetCurrentWayPoint() >= m_WayPointsContainer.waypoints.Count - 3 && m_Player.GetLap() >= (m_MapLap - 1)) {
                        m_MapContainer.FinishPointObject.SetActive(true);
                    }
                    break;
                }
            case CEnum.EMode.MultiPlayer: {
                    if (m_Player.GetLap() == m_MapLap && !FinishRace) {
                        FinishRace = true;
                        OnCompleteRace(m_Player.GetRank() < 3);
                    }
                    // MultiPlayer uses the same finish and marker rules as Challenge.
                    if (m_Player.GetCurrentWayPoint() >= m_WayPointsContainer.waypoints.Count - 3 && m_Player.GetLap() >= (m_MapLap - 1)) {
                        m_MapContainer.FinishPointObject.SetActive(true);
                    }
                    break;
                }
            case CEnum.EMode.TimeTrial: {
                    m_CurrentTime += Time.deltaTime;
                    if (m_Player.GetLap() == m_MapLap && !FinishRace) {
                        FinishRace = true;
                        // TimeTrial ignores rank, so finishing within m_MapTime (300 s) counts as
                        // success.
                        OnCompleteRace(m_CurrentTime <= m_MapTime);
                    }
                    else {
                        m_UIManager.SetTimeRacingText(m_CurrentTime);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// This is the shared progress callback for every loading coroutine. The first value is the
    /// current step's own 0..1 fraction; the second is the overall fraction of m_MaxProcessing.
    /// </summary>
    private void OnLoadingProcessing(float value, float maxValue) {
        m_UIManager.SetLoadingImageProcess(value, maxValue);
    }
    /// <summary>
    /// Runs after CreateMap has set m_MapContainer. The start points and waypoints read here are
    /// needed by CreateCars and CreateCar, and both car arrays are sized before any car is stored
    /// in them.
    /// </summary>
    private void OnCompleteLoadingMap() {
        Debug.Log("Complete map " + Time.time);
        m_StartPointsContainer = m_MapContainer.StartPointsContainer;
        m_WayPointsContainer = m_MapContainer.WayPointsContainer;
        m_BWEffect = m_Camera.GetComponent<BWEffect>();
        // The marker stays hidden until CalculateMission reveals it near the end of the last lap.
        m_MapContainer.FinishPointObject.SetActive(false);
        m_ListCarRacing = new SAICSmartAICar[m_MaxRacer];
        m_IndexCarRacing = new SAICSmartAICar[m_MaxRacer];
        StartCoroutine(CreateCars(OnLoadingProcessing, OnCompleteLoadingCars));
    }
    private void OnCompleteLoadingCars() {
        Debug.Log("Complete cars " + Time.time);
        // The player car is created last, so it takes the final start point and the last array
        // slot.
        StartCoroutine(CreateCar(SelectedCarIndex, OnLoadingProcessing, OnCompleteLoadingCarPlayer));
    }
    private void OnCompleteLoadingCarPlayer(SAICSmartAICar player) {
        Debug.Log("Complete Car player " + Time.time);
        m_Player = player;
        m_Player.SetCarControl(CCarController.ECarControl.Manual);
        m_Camera.SetPlayerTarget(m_Player.transform);
        m_Camera.SetPlayerController(m_Player);
        m_UIManager.SetPlayerTarget(m_Player);
        // The last slot belongs to the player; the AI cars fill slots 0 to m_MaxRacer - 2.
        m_ListCarRacing[m_MaxRacer - 1] = player;
        m_IndexCarRacing[m_MaxRacer - 1] = player;
        StartCoroutine(CreateEffects(OnLoadingProcessing, OnCompleteLoadingEffect));
    }
    /// <summary>
    /// The cars were created inactive. Here each one gets the waypoint route, and all are activated
    /// together after the loading panel closes.
    /// </summary>
    private void OnCompleteLoadingEffect() {
        m_UIManager.ShowLoadingPanel(false);
        LoadingComplete = true;
        FinishRace = false;
        for (int i = 0; i < m_ListCarRacing.Length; ++i) {
            m_ListCarRacing[i].waypointsContainer = m_WayPointsContainer;
            m_ListCarRacing[i].SetActive(true);
        }
        GoogleMobileAdsDemoScript.Instance.ShowBanner();
    }
    private IEnumerator HandleWaitingCountdownRacing(System.Action complete) {
        float waiting = 3f;
        while (waiting > 0) {
            waiting -= Time.deltaTime;
            yield return m_WaitForFixedUpdate;
        }
        if (complete != null) {
            complete();
        }
    }
    /// <summary>
    /// Hands the player's car to AI control so it keeps driving after the finish, then shows the
    /// 1-based rank: rank 0 shows "Your rank 1".
    /// </summary>
    private void OnCompleteRace(bool complete) {
        m_Player.SetCarControl(CCarController.ECarControl.AI);
        m_UIManager.ShowFinishRaceInfo("Your rank " + (m_Player.GetRank() + 1), complete);
    }

    /// <summary>
    /// Loads the map prefab named after the active scene, so a scene named Map1Scene loads
    /// Prefabs/Map/Map1Scene. It then spends about one second reporting progress before calling
    /// complete.
    /// </summary>
    private IEnumerator CreateMap(System.Action<float, float> process, System.Action complete) {
        string mapName = "Prefabs/Map/" + m_SceneManager.GetSceneName();
        GameObject resourceLoad = Resources.Load<GameObject>(mapName);
        if (resourceLoad == null) yield return null;
        GameObject mapObject = GameObject.Instantiate<GameObject>(resourceLoad);
        // Yielding a bool in a Unity coroutine just waits one frame; the value is not checked. The
        // same holds for the other yields of a comparison below.
        yield return mapObject != null;
        mapObject.SetActive(true);
        m_MapContainer = mapObject.GetComponent<CMapContainer>();
        float countDown = 0;
        while (countDown < 1f) {
            if (process != null) process(countDown / 1f, countDown / m_MaxProcessing);
            countDown += Time.deltaTime;
            yield return m_WaitForFixedUpdate;
        }
        yield return m_MapContainer != null;
        if (complete != null) complete();
    }
    private IEnumerator CreateCars(System.Action<float, float> process, System.Action complete) {
        // With only the player racing there are no AI cars. The bar jumps ahead, and complete
        // still fires after about one second.
        if (m_MaxRacer <= 1) {
            if (process != null) process(1f, 0.666f);
            if (complete != null) {
                float countDown = 0;
                while (countDown < 1f) {
                    countDown += Time.deltaTime;
                    yield return m_WaitForFixedUpdate;
                }
                complete();
            }
            yield return null;
        }
        // One random offset picks consecutive entries of m_Cars, wrapping with the modulo, so AI
        // cars repeat only when there are more of them than m_Cars.Length. For example, offset 4
        // with six cars and seven AI racers gives indices 4, 5, 0, 1, 2, 3, 4.
        int random = Random.Range(0, 9999);
        int loopCount = m_MaxRacer - 1;
        for (int i = 0; i < loopCount; ++i) {
            int randomIndex = (random + i) % m_Cars.Length;
            GameObject car = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(m_Cars[randomIndex]));
            SAICSmartAICar carController = car.GetComponent<SAICSmartAICar>();
            // AI car i takes start point i, which leaves point m_MaxRacer - 1 for the player.
            Transform startPoint = m_StartPointsContainer.GetPoint(i);
            car.name = m_Cars[randomIndex] + " - " + i;
            carController.transform.position = startPoint.position;
            carController.transform.rotation = startPoint.rotation;
            carController.SetCarControl(CCarController.ECarControl.AI);
            // Kept inactive until OnCompleteLoadingEffect assigns the waypoints and switches all
            // cars on.
            carController.SetActive(false);
            yield return car != null;
            m_ListCarRacing[i] = carController;
            m_IndexCarRacing[i] = carController;
            // The first value runs from 0 to 1 across the cars; seven AI cars report 0, 1/6 and so
            // on up to 1. The second value adds one step per car.
            if (process != null) process(i / (float)(loopCount - 1), (i + 1f) / m_MaxProcessing);
            // After the last car it waits about one second before calling complete, matching the
            // map's pause.
            if (i == loopCount - 1 && complete != null) {
                float countDown = 0;
                while (countDown < 1f) {
                    countDown += Time.deltaTime;
                    yield return m_WaitForFixedUpdate;
                }
                complete();
            }
        }
    }
    private IEnumerator CreateCar(int index, System.Action<float, float> process, System.Action<SAICSmartAICar> complete) {
        GameObject car = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(m_Cars[index]));
        SAICSmartAICar carController = car.GetComponent<SAICSmartAICar>();
        Transform startPoint = m_StartPointsContainer.GetPoint(m_MaxRacer - 1);
        car.name = m_Cars[index] + " - " + (m_MaxRacer - 1);
        carController.transform.position = startPoint.position;
        carController.transform.rotation = startPoint.rotation;
        carController.SetCarControl(CCarController.ECarControl.AI);
        carController.SetActive(false);
        yield return car != null;
        float countDown = 0;
        while (countDown < 1f) {
            // The second value climbs from m_MaxRacer / m_MaxProcessing to about (m_MaxRacer + 1)
            // / m_MaxProcessing over roughly one second.
            if (process != null) process(countDown / 1f, (countDown + m_MaxRacer) / m_MaxProcessing);
            countDown += Time.deltaTime;
            yield return m_WaitForFixedUpdate;
        }
        if (complete != null) complete(carController);
    }
    /// <summary>
    /// Fills the IceCreamRocket pool with 16 inactive effects, one per fixed update. complete is
    /// called inside the loop, right after the last effect's wait.
    /// </summary>
    private IEnumerator CreateEffects(System.Action<float, float> process, System.Action complete) {
        m_ObjectPool = new Dictionary<string, ObjectPool<CEffectBehaviour>>();
        m_ObjectPool["IceCreamRocket"] = new ObjectPool<CEffectBehaviour>();
        int maxEffect = 16;
        for (int i = 0; i < maxEffect; ++i) {
            GameObject effect = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(m_Effects[0]));
            CEffectBehaviour effectController = effect.GetComponent<CEffectBehaviour>();
            effectController.SetActive(false);
            yield return effectController != null;
            m_ObjectPool["IceCreamRocket"].Create(effectController);
            // On the last effect the second value is (m_MaxRacer + 17) / m_MaxProcessing, which
            // equals 1. With 8 racers and i = 15, that gives 25/25.
            if (process != null) process((float)i / maxEffect, (i + m_MaxRacer + 2f) / m_MaxProcessing);
            yield return m_WaitForFixedUpdate;
            if (complete != null && i == maxEffect - 1) complete();
        }
    }

    /// <summary>
    /// Fades the camera's black-and-white effect in for true or out for false, at one intensity
    /// unit per second.
    /// </summary>
    public void OnCarCrashed(bool value) {
        StartCoroutine(HandleCarCrashed(value));
    }
    private IEnumerator HandleCarCrashed(bool value) {
        int offset = value ? 1 : -1;
        while (value ? m_BWEffect.intensity < 1 : m_BWEffect.intensity > 0) {
            m_BWEffect.intensity += Time.deltaTime * offset;
            yield return m_WaitForFixedUpdate;
        }
        // The loop can overshoot its bound, so the intensity is snapped to the end value; for
        // example, 0.98 + 0.04 = 1.02 is set back to 1.
        m_BWEffect.intensity = (value ? 1 : 0);
    }
    public void SetPause(bool value) {
        OnPause = value;
    }
    public bool GetPause() {
        return OnPause; 
    }
    /// <summary>
    /// Returns null until loading completes. name must be a pool key, such as IceCreamRocket, or
    /// the Dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public CEffectBehaviour GetEffect(string name) {
        if (!LoadingComplete) return null;
        return m_ObjectPool[name].Get();
    }
    /// <summary>
    /// Returns value to the named pool, with the same key rule as GetEffect.
    /// </summary>
    public void SetEffect(string name, CEffectBehaviour value) {
        m_ObjectPool[name].Set(value);
    }
    public int GetMaxLap() {
        return m_MapLap;
    }
    public int GetMaxRacer() {
        // Clamps the result to at least 1, so 0 or a negative count gives 1.
        return (m_MaxRacer <= 0 ? 1 : m_MaxRacer);
    }
    /// <summary>
    /// index is a 0-based rank. An index out of range or an empty slot gives null and leaves
    /// isPlayer unchanged; otherwise isPlayer tells whether that car is under manual control.
    /// </summary>
    public Transform GetTransformByRank(int index, ref bool isPlayer) {
        if (m_IndexCarRacing == null || index >= m_IndexCarRacing.Length || m_IndexCarRacing[index] == null) {
            return null;
        }
        isPlayer = (m_IndexCarRacing[index].GetCarControl() == CCarController.ECarControl.Manual);
        return m_IndexCarRacing[index].transform;
    }
    public SAICSmartAICar GetPlayer() {
        return m_Player;
    }
    void UNetVersion() { }
    /// <summary>
    /// Sends no state: returning false reports that nothing was written, and OnDeserialize reads
    /// nothing.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        return false;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState) { }
}
