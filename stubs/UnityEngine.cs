// Stand-in for the Unity engine: objects, a frame loop that the host drives, and a speaker that prints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { None, H }
    public enum AudioType { WAV }
    public enum AudioRolloffMode { Logarithmic, Linear }

    public record struct Vector3(float x, float y, float z)
    {
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class Object
    {
        public string name;
        /// <summary>
        /// Only prints, unlike Unity, which destroys the object after the delay.
        /// </summary>
        public static void Destroy(Object obj, float seconds) => Console.WriteLine($"Destroy {obj.name} after {seconds} s");
    }

    public class GameObject : Object
    {
        public Transform transform = new();

        public GameObject(string name) => this.name = name;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            (component as MonoBehaviour)?.Attach();
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
        private static readonly List<MonoBehaviour> behaviours = new();
        private static readonly List<IEnumerator> coroutines = new();
        internal static KeyCode pressed;

        private void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);

        /// <summary>
        /// Only Awake runs on attach and only Update runs each frame, unlike Unity, which also
        /// calls Start before the first Update.
        /// </summary>
        internal void Attach()
        {
            behaviours.Add(this);
            Call("Awake");
        }

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) coroutines.Add(routine);
        }

        public static void RunFrame(KeyCode key = KeyCode.None)
        {
            pressed = key;
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) behaviour.Call("Update");
            foreach (IEnumerator routine in coroutines.ToArray())
            {
                if (!routine.MoveNext()) coroutines.Remove(routine);
            }
        }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => key == MonoBehaviour.pressed;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume, spatialBlend, minDistance, maxDistance;
        public AudioRolloffMode rolloffMode;

        /// <summary>
        /// Prints a line instead of playing sound, unlike Unity.
        /// </summary>
        public void Play() => Console.WriteLine($"Play {clip.name} ({clip.length} s) at {transform.position}: volume {volume}, spatialBlend {spatialBlend}, {rolloffMode}, {minDistance}-{maxDistance} m");
    }
}
