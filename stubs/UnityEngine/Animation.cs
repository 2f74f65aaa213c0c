// Part of the stand-in for the Unity engine: animators. No clip data exists, so a state that is played
// is reached at once and its parameters are only kept. A trigger plays the controller's clip of its
// name: the clip's events call their functions on the animator's object, in their order, the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public float speed { get; set; } = 1f;

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) { state = stateName; }
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            foreach (var clip in runtimeAnimatorController.animationClips)
                if (clip.name == name)
                    foreach (var e in System.Linq.Enumerable.OrderBy(clip.events, e => e.time))
                        Engine.NextFrame(() => { if (this) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver); });
        }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool b && b; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { stateName = state, normalizedTime = 1f }; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }

        // Nothing is heard: a sound ends as soon as it starts, unless it loops.
        public void Play() { isPlaying = loop && clip; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
