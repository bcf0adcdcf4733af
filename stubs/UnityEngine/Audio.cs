// Stands in for the Unity engine's audio: sources, clips and mixers, printing what a player would hear.
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Component
    {
        private float startedAt;
        private bool playing;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        // A clip that doesn't loop plays until its length has passed in game time.
        public bool isPlaying
        {
            get
            {
                if (!loop && Time.time >= startedAt + clip.length) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            startedAt = Time.time;
            playing = true;
            Debug.Log("[sound] playing " + clip.name + (loop ? ", looping" : ""));
        }

        public void Stop()
        {
            playing = false;
            Debug.Log("[sound] stopped " + clip.name);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly AudioMixerSnapshot[] snapshots;
        public AudioMixerSnapshot current { get; internal set; }

        public AudioMixer(string name, params string[] snapshotNames)
        {
            this.name = name;
            snapshots = snapshotNames.Select(n => new AudioMixerSnapshot { name = n, audioMixer = this }).ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name) { return snapshots.FirstOrDefault(s => s.name == name); }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        /// <summary>
        /// The snapshot becomes current at once and timeToReach is only printed; in Unity,
        /// TransitionTo blends the mixer's settings toward the snapshot over that many seconds.
        /// </summary>
        public void TransitionTo(float timeToReach)
        {
            audioMixer.current = this;
            Debug.Log("[mixer] " + audioMixer.name + " to " + name + " in " + timeToReach + "s");
        }
    }

    public class AudioMixerGroup : Object { }
}
