// Stand-in for the Unity engine: the UnityEngine members this project calls, colliders as boxes,
// and Engine, the frame loop.
#pragma warning disable CS0660, CS0661
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public void Normalize() => this = normalized;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    internal N.Vector3 Sys => new(x, y, z);
    internal static Vector3 From(N.Vector3 v) => new(v.X, v.Y, v.Z);
}

public struct Quaternion
{
    const float Deg = MathF.PI / 180;
    N.Quaternion q;
    Quaternion(N.Quaternion q) => this.q = q;
    public static Quaternion identity => new(N.Quaternion.Identity);
    // Unity turns about z, then x, then y, as yaw-pitch-roll does.
    public static Quaternion Euler(float x, float y, float z) =>
        new(N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));
    // CreateWorld's third row is minus the forward it is given: the row (0, 0, 1) turns onto.
    public static Quaternion LookRotation(Vector3 forward) => new(N.Quaternion.CreateFromRotationMatrix(
        N.Matrix4x4.CreateWorld(N.Vector3.Zero, -forward.Sys, N.Vector3.UnitY)));
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new(N.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1)));
    public static Vector3 operator *(Quaternion r, Vector3 v) => Vector3.From(N.Vector3.Transform(v.Sys, r.q));
}

public static class Time { public static float deltaTime; }

public static class Random
{
    /// <summary>
    /// NextSingle never reaches 1, so max is excluded here, while Unity's float Range can return
    /// max.
    /// </summary>
    public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min);
    public static Vector3 insideUnitSphere
    {
        get { Vector3 v; do v = new(Range(-1, 1), Range(-1, 1), Range(-1, 1)); while (v.sqrMagnitude > 1); return v; }
    }
}

public struct LayerMask
{
    int value;
    public static implicit operator int(LayerMask m) => m.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
}

public class GameObject
{
    internal readonly List<Component> components = new();
    public string tag = "Untagged";
    public int layer;
    public readonly Transform transform;
    public GameObject() { transform = AddComponent<Transform>(); Engine.Objects.Add(this); }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (c is MonoBehaviour b) Engine.Call(b, "Awake");
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.tag == tag;
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
}

public class MonoBehaviour : Component { internal bool started; }

public class Animator : Component
{
    readonly Dictionary<string, bool> values = new();
    public void SetBool(string name, bool value) => values[name] = value;
    /// <summary>
    /// A trigger set here stays true because nothing clears it; in Unity a transition that consumes
    /// a trigger resets it.
    /// </summary>
    public void SetTrigger(string name) => values[name] = true;
    public bool GetBool(string name) => values.GetValueOrDefault(name);
}

public class Collider : Component
{
    public Vector3 center, size = new(1, 1, 1);
    /// <summary>
    /// Bounds are axis-aligned from position alone and ignore rotation and scale, unlike a Unity
    /// BoxCollider, which turns and scales with its transform.
    /// </summary>
    internal N.Vector3 Min => (transform.position + center - size / 2).Sys;
    internal N.Vector3 Max => (transform.position + center + size / 2).Sys;
}

public class BoxCollider : Collider { }

public struct RaycastHit { public Vector3 point; }

public static class Physics
{
    static IEnumerable<Collider> All(int mask) =>
        Engine.Objects.Where(o => (mask & 1 << o.layer) != 0).SelectMany(o => o.components.OfType<Collider>());

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
        Raycast(origin, direction, out _, maxDistance, layerMask);

    /// <summary>
    /// The default mask here is -1, every layer, whereas Unity's default skips the Ignore Raycast
    /// layer; the hit also carries only its point, not the collider, normal or distance that Unity
    /// fills in.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = -1)
    {
        // The nudge keeps a ray along a face from dividing zero by zero.
        N.Vector3 o = origin.Sys, d = direction.normalized.Sys + new N.Vector3(1e-30f);
        float nearest = float.PositiveInfinity;
        foreach (Collider c in All(layerMask))
        {
            N.Vector3 t1 = (c.Min - o) / d, t2 = (c.Max - o) / d, near = N.Vector3.Min(t1, t2), far = N.Vector3.Max(t1, t2);
            float enter = Math.Max(near.X, Math.Max(near.Y, near.Z)), exit = Math.Min(far.X, Math.Min(far.Y, far.Z));
            // A box entered behind the origin holds it and is not hit.
            if (enter >= 0 && enter <= exit) nearest = Math.Min(nearest, enter);
        }
        hit = new() { point = Vector3.From(o + d * nearest) };
        return nearest <= maxDistance;
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius) =>
        All(-1).Where(c => N.Vector3.DistanceSquared(N.Vector3.Clamp(position.Sys, c.Min, c.Max), position.Sys) <= radius * radius).ToArray();
}

// Runs Start once before a behaviour's first Update, then Update each frame.
public static class Engine
{
    public static readonly List<GameObject> Objects = new();

    internal static void Call(MonoBehaviour b, string method) =>
        b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);

    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        var behaviours = Objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        foreach (var b in behaviours.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
        foreach (var b in behaviours) Call(b, "Update");
    }
}
