/*
 * Holds one car's descriptive and tuning values as plain serializable data: an id, a name, a
 * description, an array of model names, and numbers for top speed, a random speed range,
 * acceleration, handling and strength. Each property reads or writes its backing field with no
 * checks, so negative numbers, nulls and a minimum above the maximum are all stored as given. The
 * constructor starts strings as empty and numbers as zero, and Clone builds a new instance with
 * every value copied across.
 */
using UnityEngine;

[System.Serializable]
public class CCarInfo
{
    // Private Members
    private string m_Id;
    private string m_Name;
    private string m_Description;
    private string[] m_Models;
    private float m_TopSpeed;
    private float m_MinRandomSpeed;
    private float m_MaxRandomSpeed;
    private float m_Acceleration;
    private float m_Handling;
    private float m_Strength;

    // Properties
    public string ID
    {
        get { return m_Id; }
        set { m_Id = value; }
    }
    public string Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }
    public string Description
    {
        get { return m_Description; }
        set { m_Description = value; }
    }
    public string[] Models
    {
        get { return m_Models; }
        set { m_Models = value; }
    }
    public float TopSpeed
    {
        get { return m_TopSpeed; }
        set { m_TopSpeed = value; }
    }
    public float MinRandomSpeed
    {
        get { return m_MinRandomSpeed; }
        set { m_MinRandomSpeed = value; }
    }
    public float MaxRandomSpeed
    {
        get { return m_MaxRandomSpeed; }
        set { m_MaxRandomSpeed = value; }
    }
    public float Acceleration
    {
        get { return m_Acceleration; }
        set { m_Acceleration = value; }
    }
    public float Handling
    {
        get { return m_Handling; }
        set { m_Handling = value; }
    }
    public float Strength
    {
        get { return m_Strength; }
        set { m_Strength = value; }
    }

    // Constructor
    public CCarInfo()
    {
        ID = string.Empty;
        Name = string.Empty;
        Description = string.Empty;
        // Models starts as null rather than an empty array, so reading Models.Length on a freshly
        // built instance throws unless the caller checks for null first.
        Models = null;
        TopSpeed = 0;
        MinRandomSpeed = 0.0f;
        MaxRandomSpeed = 0.0f;
        Acceleration = 0;
        Handling = 0;
        Strength = 0;
    }

    // Static Functions
    public static CCarInfo Clone(CCarInfo instance)
    {
        // Every value is copied, but Models is an array reference, so the clone and the source
        // share one array and a change to an element through either one shows in both. A null
        // instance throws NullReferenceException at the first property read.
        return new CCarInfo()
        {
            ID = instance.ID,
            Name = instance.Name,
            Description = instance.Description,
            Models = instance.Models,
            TopSpeed = instance.TopSpeed,
            MinRandomSpeed = instance.MinRandomSpeed,
            MaxRandomSpeed = instance.MaxRandomSpeed,
            Acceleration = instance.Acceleration,
            Handling = instance.Handling,
            Strength = instance.Strength
        };
    }
}
