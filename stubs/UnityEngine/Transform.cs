// Part of the stand-in for the Unity engine: Transform and RectTransform (position and rotation, no scale in the math).
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Transform m_Parent;
    internal readonly List<Transform> children = new();

    internal Transform() { }

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;

    // Setting the parent keeps the LOCAL position and rotation (as the engine's SetParent(parent, false)).
    public Transform parent { get => m_Parent; set => SetParent(value); }
    /// <summary>
    /// Unity's one-argument SetParent and its parent setter keep the world position. Here the local
    /// values are kept, so a reparented object moves with its new parent.
    /// </summary>
    public void SetParent(Transform parent)
    {
        if (ReferenceEquals(parent, m_Parent)) return;
        for (Transform t = parent; t is not null; t = t.m_Parent)
            if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: " + name + " cannot be its own ancestor"); return; }
        bool was = gameObject.activeInHierarchy;
        m_Parent?.children.Remove(this);
        m_Parent = parent;
        parent?.children.Add(this);
        Runtime.ActiveChanged(gameObject, was);
    }

    public Transform root { get { Transform t = this; while (t.m_Parent is not null) t = t.m_Parent; return t; } }
    public Transform GetChild(int index) => children[index];

    public Vector3 position
    {
        get => m_Parent is null ? localPosition : m_Parent.position + m_Parent.rotation * localPosition;
        set => localPosition = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
    }
    public Quaternion rotation
    {
        get => m_Parent is null ? localRotation : m_Parent.rotation * localRotation;
        set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 right => rotation * Vector3.right;

    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
    public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
    public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);

    public void LookAt(Transform target) => LookAt(target.position);
    public void LookAt(Vector3 worldPosition)
    {
        Vector3 d = worldPosition - position;
        if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
    }
}

public sealed class RectTransform : Transform
{
    internal RectTransform() { }
    public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
}
