/*
 * Runs the car selection screen and records which cars the player owns. The first two cars in the
 * inspector list count as owned by default, and their ids wrapped in braces form m_DefaultCar.
 * Owned ids are kept in PlayerPrefs under "PLAYER_CARS" as a comma-joined string of "{id}"
 * entries, with new ones added at the front. Next and Back hide every car and show only the one at
 * the wrapped index. CheckCarBought asks IAPManager when the device has a network connection and
 * otherwise reads the saved string.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

[Serializable]
public class CCarData
{
    [SerializeField]
    public string Id;
    [SerializeField]
    public GameObject Car;
    [SerializeField]
    public float TopSpeed;
    [SerializeField]
    public float Acceleration;
    [SerializeField]
    public float Handling;
    [SerializeField]
    public float Strength;
}

public class CSelectCarController : MonoBehaviour
{
    // Inspector Private Members
    [SerializeField]
    private List<CCarData> m_ListCars;

    [SerializeField]
    private int m_CurrentCarIndex;

    /// <summary>
    /// Holds the two default ids, for example "{a},{b}" for ids a and b. It serves both as the
    /// PlayerPrefs fallback and as the test for default ownership.
    /// </summary>
    private string m_DefaultCar = string.Empty;

    // Public Static
    public static CSelectCarController Instance;

    // Unity Message Functions
    private void Awake()
    {
        Instance = this;

        m_CurrentCarIndex = 0;

        // The list needs at least two cars, or this indexing throws during Awake.
        m_DefaultCar = "{" + m_ListCars[0].Id + "},{" + m_ListCars[1].Id + "}";
    }

    private void Start()
    {
        UpdateCar(false);
        m_ListCars[m_CurrentCarIndex].Car.SetActive(true);

        string playerCars = PlayerPrefs.GetString("PLAYER_CARS", m_DefaultCar);

        // If the saved string lacks the exact default pair, the pair is added at the front and the
        // ids already stored are kept.
        if (playerCars.IndexOf(m_DefaultCar) == -1)
        {
            PlayerPrefs.SetString("PLAYER_CARS", m_DefaultCar + "," + playerCars);
            PlayerPrefs.Save();
        }
    }

    // Public Functions
    public void Next()
    {
        UpdateCar(false);
        // Example with 5 cars: Next from index 4 wraps to 0.
        m_CurrentCarIndex = (m_CurrentCarIndex + 1) % m_ListCars.Count;
        m_ListCars[m_CurrentCarIndex].Car.SetActive(true);
    }

    public void Back()
    {
        UpdateCar(false);
        // Example with 5 cars: Back from index 0 wraps to 4.
        m_CurrentCarIndex = (m_CurrentCarIndex - 1) < 0 ? m_ListCars.Count - 1 : m_CurrentCarIndex - 1;
        m_ListCars[m_CurrentCarIndex].Car.SetActive(true);
    }

    // Private Functions
    private void UpdateCar(bool value)
    {
        for (int i = 0; i < m_ListCars.Count; i++)
        {
            CCarData car = m_ListCars[i];
            car.Car.SetActive(value);
        }
    }

    // Public Get Set Functions
    public bool CheckCarBought(int index)
    {
        CCarData car = m_ListCars[index];

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Online, the default cars count as bought without asking the store, and any other car
            // depends only on IAPManager, not on the saved string.
            if (m_DefaultCar.IndexOf("{" + car.Id + "}") != -1)
            {
                return true;
            }

            return IAPManager.Instance.CheckProductBought(car.Id);
        }

        // Offline, ownership comes only from the saved string, matched with braces so that a whole
        // id is required.
        string playerCars = PlayerPrefs.GetString("PLAYER_CARS", m_DefaultCar);

        if (playerCars.IndexOf("{" + car.Id + "}") != -1)
        {
            return true;
        }
        return false;
    }

    public CCarData GetCurrentCar()
    {
        return m_ListCars[m_CurrentCarIndex];
    }

    public int GetCurrentCarIndex()
    {
        return m_CurrentCarIndex;
    }

    public void SaveCar(string id)
    {
        string playerCars = PlayerPrefs.GetString("PLAYER_CARS", m_DefaultCar);

        // The id is searched without braces here, and a new entry is added at the front as "{id},"
        // followed by the old string.
        if (playerCars.IndexOf(id) == -1)
        {
            PlayerPrefs.SetString("PLAYER_CARS", "{" + id + "}," + playerCars);
            PlayerPrefs.Save();
        }
        // Logs the whole stored list after each call.
        Debug.Log(PlayerPrefs.GetString("PLAYER_CARS", m_DefaultCar));
    }

    /// <summary>
    /// Same as SaveCar(string), with the id taken from the list entry at index, and without the
    /// log.
    /// </summary>
    public void SaveCar(int index)
    {
        CCarData car = m_ListCars[index];

        string playerCars = PlayerPrefs.GetString("PLAYER_CARS", m_DefaultCar);

        if (playerCars.IndexOf(car.Id) == -1)
        {
            PlayerPrefs.SetString("PLAYER_CARS", "{" + car.Id + "}," + playerCars);
            PlayerPrefs.Save();
        }
    }
}
