// Stand-in for the Unity engine (not the engine itself): logging, saved settings, sound, skins,
// animation parameters, UI images and the Inspector's attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        // Draws nothing: there is no renderer.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        internal Component owner;

        public Texture mainTexture;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        // There is no sound device: the clip is named on standard output.
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine(name + " plays " + clip?.name);
        }
    }

    public class SkinnedMeshRenderer : Component
    {
        Material own;

        // Each renderer, copies included, gets a material of its own on first use.
        public Material material
        {
            get
            {
                if (own == null || own.owner != this)
                {
                    own = new Material { owner = this, mainTexture = own?.mainTexture };
                }
                return own;
            }
        }
    }

    // A store of parameters; no controller asset drives it, and the current state is the one that
    // Play last named.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        string state = "";
        float stateStart;

        public void SetBool(string name, bool value) => values[name] = value ? 1f : 0f;
        public bool GetBool(string name) => GetFloat(name) != 0f;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out float value) ? value : 0f;
        /// <summary>
        /// A trigger stays at 1 until ResetTrigger is called, as nothing here consumes it; in
        /// Unity, a transition that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(string name) => values[name] = 1f;
        public void ResetTrigger(string name) => values[name] = 0f;

        public void Play(string stateName)
        {
            state = stateName;
            stateStart = Time.time;
        }

        public void StopPlayback()
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Here normalizedTime is the seconds since Play, taken from Time.time, while Unity
            // counts it in loops of the state's clip (0.5 halfway through the first pass);
            // layerIndex is ignored.
            return new AnimatorStateInfo(state, Time.time - stateStart);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state, float normalizedTime)
        {
            this.state = state;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) => state == name;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal float resumeAt;
        internal int frame;
        internal bool done;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
    }
}
