// Stand-in for the Unity engine: the animator, camera, audio, looks and UI components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Controller data: the state a trigger leads to, its length and its events.</summary>
    public class Clip
    {
        public string State;
        public float Length;
        public bool Hold;
        public (float Time, string Method)[] Events = new (float, string)[0];
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string stateName)
        {
            return name == stateName;
        }
    }

    /// <summary>
    /// A trigger plays its clip; the clip's events are sent by name as its time passes them, and at
    /// its end the animator goes back to DefaultState unless the clip holds.
    /// </summary>
    public class Animator : Behaviour
    {
        public string DefaultState = "Idle";
        public Dictionary<string, Clip> Controller = new Dictionary<string, Clip>();
        Dictionary<string, float> floats;
        Clip clip;
        float time;

        public string State { get { return clip == null ? DefaultState : clip.State; } }

        public void SetTrigger(string name)
        {
            if (Controller.TryGetValue(name, out Clip next))
            {
                clip = next;
                time = 0f;
            }
        }

        public void SetFloat(string name, float value)
        {
            (floats ??= new Dictionary<string, float>())[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats != null && floats.TryGetValue(name, out float v) ? v : 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { name = State };
        }

        internal void Tick()
        {
            // Times are met in the frame nearest to them, as frame steps add up inexactly.
            Clip playing = clip;
            float before = time, half = Time.deltaTime / 2;
            time += Time.deltaTime;
            foreach (var e in playing?.Events ?? new (float, string)[0])
            {
                if (e.Time > before + half && e.Time <= time + half)
                {
                    Engine.SendAll(gameObject, e.Method);
                }
            }
            if (playing != null && clip == playing && time + half >= playing.Length && !playing.Hold)
            {
                clip = null;
            }
        }
    }

    /// <summary>A perspective camera onto a screen of Screen.width by Screen.height pixels.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main { get { return Engine.Live<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(Screen.width / 2f + v.x / v.z * focal, Screen.height / 2f + v.y / v.z * focal, v.z);
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float v) ? v : 0f;
        }
    }

    public class SkinnedMeshRenderer : Component
    {
        Material own;

        /// <summary>Each renderer gets a material of its own the first time it is read.</summary>
        public Material material { get { return own ??= new Material(); } }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public static Button selected;
        public Action onClick;

        public void Select()
        {
            selected = this;
        }
    }
}
