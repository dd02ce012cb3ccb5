// Stand-ins for the Unity engine and BepInEx, as far as src/Plugin.cs calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        internal readonly string GUID, Name;

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public readonly ConfigFile Config;
        public readonly LogSource Logger;

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile { path = "BepInEx/config/" + info.GUID + ".cfg" };
            Logger = new LogSource { source = info.Name };
        }
    }

    public class LogSource
    {
        internal string source;
        public void LogInfo(string message) => Console.WriteLine("[" + source + "] " + message);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value;
    }

    public class ConfigFile
    {
        internal string path;

        /// <summary>
        /// The section is ignored and the file is never written here, unlike BepInEx, which keys
        /// entries by section and saves defaults.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string[] line = (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                .Select(x => x.Split(new[] { '=' }, 2)).FirstOrDefault(x => x[0].Trim() == key);
            T value = line == null ? defaultValue : (T)Convert.ChangeType(line[1].Trim(), typeof(T), CultureInfo.InvariantCulture);
            return new ConfigEntry<T> { Value = value };
        }
    }
}

namespace UnityEngine
{
    public class Object
    {
        public static void Destroy(GameObject obj) => Engine.Doomed.Add(obj);
    }

    public class MonoBehaviour : Object
    {
        internal GameObject gameObject;
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(gameObject, routine);
    }

    public class GameObject
    {
        public string name;
        public readonly Transform transform;
        internal readonly List<Transform> siblings;

        public GameObject(string name, Transform parent = null)
        {
            this.name = name;
            transform = new Transform { gameObject = this, parent = parent };
            siblings = parent?.children ?? SceneManager.GetActiveScene().roots;
            siblings.Add(transform);
        }

        /// <summary>
        /// Unlike Unity, this stub attaches nothing and returns nothing; it only creates the
        /// component and calls its non-public Awake.
        /// </summary>
        public void AddComponent<T>() where T : MonoBehaviour, new()
        {
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(new T { gameObject = this }, null);
        }
    }

    public class Transform
    {
        internal readonly List<Transform> children = new List<Transform>();
        public GameObject gameObject;
        public Transform parent;
        public string name => gameObject.name;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Engine
    {
        static float time;
        static readonly List<(GameObject owner, IEnumerator routine, float due)> routines = new List<(GameObject, IEnumerator, float)>();
        internal static readonly List<GameObject> Doomed = new List<GameObject>();

        internal static void Resume(GameObject owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        public static void Run(float seconds)
        {
            for (float end = time + seconds; time < end;)
            {
                time += 1 / 32f;

                var due = routines.FindAll(x => x.due <= time);
                routines.RemoveAll(due.Contains);
                due.ForEach(x => Resume(x.owner, x.routine));

                foreach (GameObject gone in Doomed)
                    gone.siblings.Remove(gone.transform);

                routines.RemoveAll(x => Doomed.Contains(x.owner));
                Doomed.Clear();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal List<Transform> roots;
        public bool isLoaded => roots != null;
        public bool IsValid() => isLoaded;

        public GameObject[] GetRootGameObjects() => roots.Select(x => x.gameObject).ToArray();
    }

    public static class SceneManager
    {
        static Scene active;

        public static Scene CreateScene(string name) => new Scene { roots = new List<Transform>() };
        public static Scene GetActiveScene() => active;
        public static void SetActiveScene(Scene scene) => active = scene;
    }
}
