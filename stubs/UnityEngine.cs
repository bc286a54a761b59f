// A plain stand-in for the Unity engine: only what the scripts, the example and the tests call. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    // t is clamped to 0..1, so the result stays between a and b.
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);
    public static Quaternion identity => new(0, 0, 0, 1);
    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        float half = angle * MathF.PI / 360, sin = MathF.Sin(half);
        return new(axis.x * sin, axis.y * sin, axis.z * sin, MathF.Cos(half));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var axis = new Vector3(q.x, q.y, q.z);
        var twice = Vector3.Cross(axis, v) * 2;
        return v + twice * q.w + Vector3.Cross(axis, twice);
    }
}

public static class Mathf
{
    public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value;
}

// The inspector's attributes, which do nothing here.
public class SerializeField : Attribute { }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

public class Object
{
    public string name;

    // An asset such as TerrainData is copied field by field.
    public static T Instantiate<T>(T original) where T : Object => (T)original.MemberwiseClone();

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = Instantiate(original, null);
        (copy.transform.localPosition, copy.transform.LocalRotation) = (position, rotation);
        return copy;
    }

    // The whole hierarchy is copied with its components, and a reference that pointed into the original
    // hierarchy points to the copy's counterpart.
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        var counterparts = new Dictionary<Object, Object>();
        var copy = Copy(original, parent, counterparts);
        foreach (var component in counterparts.Values.OfType<Component>())
        {
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.GetValue(component) is Object value && counterparts.TryGetValue(value, out var counterpart)) field.SetValue(component, counterpart);
            }
        }
        return copy;
    }

    static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> counterparts)
    {
        var copy = new GameObject(original.name) { tag = original.tag };
        copy.SetActive(original.activeSelf);
        copy.transform.parent = parent;
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.LocalRotation = original.transform.LocalRotation;
        counterparts[original] = copy;
        counterparts[original.transform] = copy.transform;
        foreach (var component in original.Components.Skip(1))
        {
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.Components.Add(clone);
            counterparts[component] = clone;
        }
        foreach (var child in original.transform.Children) Copy(child.gameObject, copy.transform, counterparts);
        return copy;
    }

    // The object leaves the scene with its children.
    public static void Destroy(Object obj)
    {
        var gameObject = (GameObject)obj;
        gameObject.transform.parent = null;
        Engine.Objects.Remove(gameObject);
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    // Stand-in only: a prefab is an asset, not in the scene, so its scripts do not run and no search finds it.
    public bool IsPrefab;
    internal readonly List<Component> Components = new();

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.Objects.Add(this);
    }

    public Transform transform => (Transform)Components[0];
    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
    internal bool InScene => Engine.Objects.Contains(this) && (transform.parent?.gameObject.InScene ?? !IsPrefab);
    public void SetActive(bool value) => activeSelf = value;
    public bool CompareTag(string tag) => this.tag == tag;
    public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        Components.Add(component);
        return component;
    }

    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.Where(o => o.tag == tag && o.activeInHierarchy && o.InScene).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour { }

public class Transform : Component
{
    Transform Parent;
    internal readonly List<Transform> Children = new();
    public Vector3 localPosition;
    internal Quaternion LocalRotation = Quaternion.identity;

    // Setting the parent keeps the local position and rotation.
    public Transform parent
    {
        get => Parent;
        set
        {
            Parent?.Children.Remove(this);
            Parent = value;
            value?.Children.Add(this);
        }
    }

    public Vector3 position
    {
        get => Parent == null ? localPosition : Parent.position + Parent.rotation * localPosition;
        set => localPosition = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * (value - Parent.position);
    }

    public Quaternion rotation => Parent == null ? LocalRotation : Parent.rotation * LocalRotation;
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Transform GetChild(int index) => Children[index];
    // Both work in local space.
    public void Rotate(Vector3 axis, float angle) => LocalRotation *= Quaternion.AngleAxis(angle, axis);
    public void Translate(Vector3 translation) => position += rotation * translation;
}

public static class Time
{
    public static float time, deltaTime;
}

public enum KeyCode { None, W, A, S, D, F, G, X, Space, LeftShift, Escape }

public static class Input
{
    internal static HashSet<KeyCode> Held = new(), HeldBefore = new();
    internal static float MouseX, MouseY;
    public static bool GetKey(KeyCode key) => Held.Contains(key);
    // A key is down only on the frame it goes down: held now and not the frame before.
    public static bool GetKeyDown(KeyCode key) => Held.Contains(key) && !HeldBefore.Contains(key);
    public static float GetAxis(string axisName) => axisName == "Mouse X" ? MouseX : axisName == "Mouse Y" ? MouseY : 0;
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
}

public class Material : Object
{
    readonly Dictionary<string, float> Floats = new();
    public void SetFloat(string name, float value) => Floats[name] = value;
    public float GetFloat(string name) => Floats.GetValueOrDefault(name);
}

// No pixels are drawn: a texture records only which material last drew it, or none for a plain copy.
public class RenderTexture : Object
{
    public Material DrawnWith;
}

public static class Graphics
{
    public static void Blit(RenderTexture source, RenderTexture dest) => dest.DrawnWith = null;
    public static void Blit(RenderTexture source, RenderTexture dest, Material mat) => dest.DrawnWith = mat;
}

public class Camera : Behaviour
{
    public RenderTexture targetTexture;
}

// It moves by the whole motion: there are no collisions.
public class CharacterController : Component
{
    public void Move(Vector3 motion) => transform.position += motion;
}

public class Terrain : Component
{
    public TerrainData terrainData;
}

public class TerrainData : Object
{
    public Vector3 size;
}

public class ParticleSystem : Component
{
    // A setting on the module is the particle system's own.
    public VelocityOverLifetimeModule velocityOverLifetime { get; } = new();

    public class VelocityOverLifetimeModule
    {
        public float x, y, z;
    }
}

// Stand-in only: the engine's own part, which holds the scene, plays frames and reads the keys.
public static class Engine
{
    internal static readonly List<GameObject> Objects = new();
    static readonly HashSet<MonoBehaviour> Started = new();

    // Loads an empty scene: no objects, no time passed and no key held before.
    public static void LoadScene()
    {
        Objects.Clear();
        Started.Clear();
        Time.time = Time.deltaTime = 0;
        Input.HeldBefore = new();
    }

    // Sets the keys held and the mouse axes until the next call.
    public static void SetInput(IEnumerable<KeyCode> keys, float mouseX, float mouseY)
    {
        Input.Held = new(keys);
        (Input.MouseX, Input.MouseY) = (mouseX, mouseY);
    }

    // Plays one frame: Start once and then Update on each enabled behaviour of an active object in the scene,
    // then OnRenderImage on the behaviours beside each enabled camera. Time.time is the frame's start.
    public static void Frame(float deltaTime)
    {
        Time.time += Time.deltaTime;
        Time.deltaTime = deltaTime;
        var behaviours = Running<MonoBehaviour>();
        foreach (var behaviour in behaviours.Where(Started.Add)) Call(behaviour, "Start");
        foreach (var behaviour in behaviours) Call(behaviour, "Update");
        foreach (var camera in Running<Camera>())
        {
            camera.targetTexture ??= new();
            foreach (var behaviour in camera.gameObject.Components.OfType<MonoBehaviour>()) Call(behaviour, "OnRenderImage", new RenderTexture(), camera.targetTexture);
        }
        Input.HeldBefore = Input.Held;
    }

    static List<T> Running<T>() where T : Behaviour =>
        Objects.Where(o => o.activeInHierarchy && o.InScene).SelectMany(o => o.Components.OfType<T>()).Where(b => b.enabled).ToList();

    static void Call(MonoBehaviour behaviour, string name, params object[] args) =>
        behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
}
