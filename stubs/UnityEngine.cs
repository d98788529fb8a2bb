// Stand-in for the Unity engine: the members that the demo calls, with real math, and no renderer,
// sound device or scene files. Engine is the host's side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Numerics = System.Numerics;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Engine
{
    public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    public static List<GameObject> objects = new List<GameObject>();
    public static bool quit;
    internal static List<AsyncOperation> loads = new List<AsyncOperation>();
    internal static List<IEnumerator> routines = new List<IEnumerator>();
    internal static string loading;

    public static void Frame(float deltaTime, params KeyCode[] keys)
    {
        Input.keys = keys;
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        Time.timeSinceLevelLoad += deltaTime;
        // A load holds at progress 0.9 until its activation is allowed.
        foreach (AsyncOperation load in loads.Where(load => load.allowSceneActivation).ToArray())
        {
            // Unlike Unity, whose single-mode load unloads the other scenes, this stub only makes
            // the loaded scene active. Objects of earlier scenes stay, and keep getting Update,
            // until SetActiveScene is called.
            SceneManager.active = loading = load.scene;
            scenes.GetValueOrDefault(load.scene)?.Invoke();
            loading = null;
            load.isDone = true;
            loads.Remove(load);
            Time.timeSinceLevelLoad = 0.0f;
        }
        IEnumerator[] due = routines.ToArray();
        MonoBehaviour[] behaviours = objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToArray();
        foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
        {
            b.started = true;
            b.Call("Start");
        }
        foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.scene != null))
            b.Call("Update");
        // Each routine resumes once per frame whatever it yields, so here a WaitForSeconds waits
        // one frame like null, while Unity honours the yield instruction.
        foreach (IEnumerator routine in due)
            if (!routine.MoveNext())
                routines.Remove(routine);
    }
}

public class Object
{
    public string name;

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
    {
        GameObject source = original as GameObject ?? (original as Component).gameObject;
        GameObject clone = new GameObject(source.name + "(Clone)") { scene = parent.gameObject.scene };
        // Unlike Unity, the copy is shallow: child objects are not copied, and component fields
        // keep pointing at the original's objects.
        foreach (Component c in source.components.Skip(1))
        {
            Component copy = (Component)c.MemberwiseClone();
            copy.gameObject = clone;
            clone.components.Add(copy);
        }
        // Keeps the world position and rotation given.
        Quaternion inverse = Quaternion.Inverse(parent.rotation);
        clone.transform.parent = parent;
        clone.transform.localRotation = inverse * rotation;
        clone.transform.localPosition = inverse * (position + parent.TransformPoint(new Vector3()) * -1.0f);
        return original is GameObject ? clone as T : clone.components[source.components.IndexOf(original as Component)] as T;
    }

    public static void DontDestroyOnLoad(Object target)
    {
        ((Component)target).gameObject.scene = "DontDestroyOnLoad";
    }
}

public class GameObject : Object
{
    internal List<Component> components = new List<Component>();
    // The scene it belongs to; null once destroyed.
    internal string scene = Engine.loading ?? SceneManager.active;

    public GameObject(string name)
    {
        this.name = name;
        components.Add(new Transform { gameObject = this });
        Engine.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T c = new T { gameObject = this };
        components.Add(c);
        return c;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
}

public class Transform : Component
{
    public Transform parent;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;

    public Vector3 TransformPoint(Vector3 position)
    {
        position = localPosition + localRotation * position;
        return parent == null ? position : parent.TransformPoint(position);
    }

    public void Rotate(float xAngle, float yAngle, float zAngle)
    {
        localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
            Engine.routines.Add(routine);
    }

    internal void Call(string method)
    {
        // Only non-public instance methods are found, so a public Start or Update is never called
        // here, unlike Unity, which calls them at any access level.
        GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
    }
}

public class Light : Component
{
    public float intensity;
}

// Its time runs with the frames from Play to the end of the clip.
public class AudioSource : Component
{
    public AudioClip clip;
    private float? playedAt;

    public void Play()
    {
        playedAt = Time.time;
    }

    public bool isPlaying => Time.time - playedAt < clip.length;
    public float time => isPlaying ? Time.time - playedAt.Value : 0.0f;
}

public class AudioClip : Object
{
    public float length;
}

public class AsyncOperation
{
    internal string scene;
    public float progress = 0.9f;
    public bool isDone, allowSceneActivation = true;
}

public static class Time
{
    public static float time, deltaTime, timeSinceLevelLoad;
}

public enum KeyCode
{
    Escape = 27
}

public static class Input
{
    internal static KeyCode[] keys;
    public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
}

public static class Cursor
{
    public static bool visible;
}

public static class Application
{
    public static void Quit() => Engine.quit = true;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public struct Vector3
{
    internal Numerics.Vector3 v;

    public Vector3(float x, float y, float z) => v = new Numerics.Vector3(x, y, z);

    public float x => v.X;
    public float y => v.Y;
    public float z => v.Z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3 { v = a.v + b.v };
    public static Vector3 operator *(Vector3 a, float d) => new Vector3 { v = a.v * d };
}

public struct Quaternion
{
    const float Degree = Mathf.PI / 180;
    internal Numerics.Quaternion q;

    public static Quaternion identity => new Quaternion { q = Numerics.Quaternion.Identity };

    public static Quaternion AngleAxis(float angle, Vector3 axis) =>
        new Quaternion { q = Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(axis.v), angle * Degree) };

    // Turns about z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        new Quaternion { q = Numerics.Quaternion.CreateFromYawPitchRoll(y * Degree, x * Degree, z * Degree) };

    internal static Quaternion Inverse(Quaternion a) => new Quaternion { q = Numerics.Quaternion.Inverse(a.q) };

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };

    public static Vector3 operator *(Quaternion a, Vector3 b) => new Vector3 { v = Numerics.Vector3.Transform(b.v, a.q) };
}

public static class Mathf
{
    public const float PI = MathF.PI;
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Floor(float f) => MathF.Floor(f);
    public static float Max(float a, float b) => MathF.Max(a, b);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
}
