/*
 * Keeps the index of the chosen map on the map selection screen and returns the current CMapData
 * entry, which holds an image, a description and a scene. Next and Back step through the inspector
 * array with wraparound. Instance points at the most recently awakened controller.
 */
using System;

using UnityEngine;

using Random = UnityEngine.Random;

[Serializable]
public class CMapData
{
    [SerializeField]
    public Sprite MapImage;
    [SerializeField]
    public string Description;
    [SerializeField]
    public CEnum.EScene Scene;
}

public class CSelectMapController : MonoBehaviour
{
    // Inspector Private Members
    [SerializeField]
    private CMapData[] m_ListMaps;

    [SerializeField]
    private int m_CurrentMapIndex;

    // Public Static
    public static CSelectMapController Instance;

    // Unity Message Functions
    private void Awake()
    {
        Instance = this;
    }

    // Public Functions
    public void Next()
    {
        // Example with 3 maps: Next from index 2 wraps to 0. An empty array makes the % throw
        // DivideByZeroException.
        m_CurrentMapIndex = (m_CurrentMapIndex + 1) % m_ListMaps.Length;
    }

    public void Back()
    {
        // Example with 3 maps: Back from index 0 wraps to 2.
        m_CurrentMapIndex = (m_CurrentMapIndex - 1) < 0 ? m_ListMaps.Length - 1 : m_CurrentMapIndex - 1;
    }

    // Public Get Set Functions
    public CMapData GetCurrentMap()
    {
        return m_ListMaps[m_CurrentMapIndex];
    }

    public int GetCurrentMapIndex()
    {
        return m_CurrentMapIndex;
    }
}
