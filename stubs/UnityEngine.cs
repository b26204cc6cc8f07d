// Stand-in for the Unity engine, which can't be had here: only the members that src/ and example/
// call. The host builds the scenes in code; Engine.Frame runs one frame of 1/50 s with a plain
// physics step (no gravity, no collisions: the host reports contacts). Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public record struct Vector2(float x, float y);

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
}

public struct Quaternion
{
    public static Quaternion identity;
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
    public static Color white => new Color(1, 1, 1, 1);
}

public class Object
{
    public string name;

    // The clone has no parent and stands at position.
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        GameObject source = (GameObject)original;
        // The rotation argument is ignored and the clone keeps the source's name; Unity applies
        // the rotation and gives the clone a "(Clone)" suffix.
        return source.Copy(null, position - source.transform.position);
    }

    public static void Destroy(Object target)
    {
        foreach (GameObject child in ((GameObject)target).Children())
            Destroy(child);
        // Removal is immediate here, so the object is gone for the rest of the frame; Unity delays
        // destruction until after the current Update loop.
        Engine.objects.Remove((GameObject)target);
    }

    public static T[] FindObjectsOfType<T>() => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

    public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    internal List<Component> components = new List<Component>();
    private bool active = true;

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => active = value;

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    // Calls the named method, public or not, on each script of this object.
    public void SendMessage(string methodName, object value)
    {
        foreach (Component component in components.ToList())
            component.GetType().GetMethod(methodName, Engine.Members)?.Invoke(component, new[] { value });
    }

    /// <summary>
    /// Any string works as a tag in this stub; Unity throws for a tag that is not defined in its
    /// tag manager.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

    internal List<GameObject> Children() => Engine.objects.Where(o => o.transform.parent == transform).ToList();

    internal GameObject Copy(Transform parent, Vector3 shift)
    {
        GameObject copy = new GameObject(name) { tag = tag, active = active };
        copy.components = components.Select(c => c.CopyTo(copy)).ToList();
        copy.transform.parent = parent;
        copy.transform.position = transform.position + shift;
        foreach (GameObject child in Children())
            child.Copy(copy.transform, shift);
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component CopyTo(GameObject owner)
    {
        Component copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }
}

public class Transform : Component
{
    public Vector3 position;
    public Transform parent;
}

public class Behaviour : Component
{
}

public class MonoBehaviour : Behaviour
{
    public void StartCoroutine(IEnumerator routine)
    {
        Engine.routines.Add(new Engine.Routine { owner = this, body = routine });
        Engine.Resume(Engine.routines[^1]);
    }
}

public class WaitForSeconds
{
    public float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class Camera : Behaviour
{
    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
}

public class AudioSource : Behaviour
{
    public bool mute;
}

public static class AudioListener
{
    public static float volume = 1;
}

public class Collider2D : Behaviour
{
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float angularVelocity;
    public float rotation;

    public void AddForce(Vector2 force) => velocity = new Vector2(velocity.x + force.x * Time.deltaTime, velocity.y + force.y * Time.deltaTime);

    public void AddTorque(float torque) => angularVelocity += torque * Time.deltaTime;
}

public static class Time
{
    public static float timeScale = 1;
    public static float deltaTime => 0.02f * timeScale;
}

public static class Input
{
    public static Vector3 acceleration;
}

public static class PlayerPrefs
{
    /// <summary>
    /// Values live only in memory for the process; Unity's PlayerPrefs also keep them on disk
    /// between runs.
    /// </summary>
    private static Dictionary<string, int> values = new Dictionary<string, int>();

    public static int GetInt(string key, int defaultValue) => values.GetValueOrDefault(key, defaultValue);

    public static void SetInt(string key, int value) => values[key] = value;

    public static void DeleteAll() => values.Clear();
}

public static class Application
{
    // The host registers its scenes here in build order.
    public static List<(string name, Action build)> scenes = new List<(string name, Action build)>();

    public static void LoadLevel(int index)
    {
        // The old scene is cleared and the new one built within this call; in Unity the load does
        // not complete inside the call.
        Engine.objects.Clear();
        Engine.routines.Clear();
        Engine.started.Clear();
        scenes[index].build();
    }

    public static void LoadLevel(string name) => LoadLevel(scenes.FindIndex(scene => scene.name == name));
}

public static class Engine
{
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Routine> routines = new List<Routine>();
    internal static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public float wait;
    }

    // Start for the scripts not yet started, and for those their Start creates; then FixedUpdate and
    // the physics step while time runs, Update, the coroutines whose wait is over, and LateUpdate.
    public static void Frame()
    {
        List<MonoBehaviour> fresh;
        while ((fresh = Scripts().Where(started.Add).ToList()).Count > 0)
            Call(fresh, "Start");
        if (Time.timeScale > 0)
        {
            Call(Scripts(), "FixedUpdate");
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.transform.position += new Vector3(body.velocity.x * Time.deltaTime, body.velocity.y * Time.deltaTime, 0);
                body.rotation += body.angularVelocity * Time.deltaTime;
            }
        }
        Call(Scripts(), "Update");
        foreach (Routine routine in routines.ToList())
        {
            if (!objects.Contains(routine.owner.gameObject))
                routines.Remove(routine);
            else if ((routine.wait -= Time.deltaTime) <= 0)
                Resume(routine);
        }
        Call(Scripts(), "LateUpdate");
    }

    internal static void Resume(Routine routine)
    {
        if (routine.body.MoveNext())
            routine.wait = (routine.body.Current as WaitForSeconds)?.seconds ?? 0;
        else
            routines.Remove(routine);
    }

    private static List<MonoBehaviour> Scripts() => Object.FindObjectsOfType<MonoBehaviour>().ToList();

    private static void Call(List<MonoBehaviour> scripts, string method)
    {
        foreach (MonoBehaviour script in scripts)
            if (objects.Contains(script.gameObject) && script.gameObject.activeInHierarchy)
                script.GetType().GetMethod(method, Members, Type.EmptyTypes)?.Invoke(script, null);
    }
}
