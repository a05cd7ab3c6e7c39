// Stand-in for UnityEngine.Animator and AnimatorStateInfo: no playback, but the parameters are kept
// and Play sets the state that GetCurrentAnimatorStateInfo reports. Own code, no Unity source.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly int shortHash;
        readonly int tag;

        internal AnimatorStateInfo(int shortHash, int tag)
        {
            this.shortHash = shortHash;
            this.tag = tag;
        }

        public int shortNameHash
        {
            get { return shortHash; }
        }

        public bool IsTag(string tag)
        {
            return this.tag != 0 && Animator.StringToHash(tag) == this.tag;
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        [NonSerialized] readonly HashSet<int> triggers = new HashSet<int>();
        [NonSerialized] readonly Dictionary<int, int> states = new Dictionary<int, int>();
        /// <summary>State name hash to tag hash: controller data, so clones keep it.</summary>
        Dictionary<int, int> stateTags = new Dictionary<int, int>();

        /// <summary>CRC-32 of the UTF-8 name: stable across runs.</summary>
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return (int)~crc;
        }

        /// <summary>A trigger reads as a bool while it is set, as in Unity.</summary>
        public bool GetBool(int id)
        {
            return triggers.Contains(id) || (bools.TryGetValue(id, out bool value) && value);
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public float GetFloat(int id) // host hook
        {
            return floats.TryGetValue(id, out float value) ? value : 0f;
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public int GetInteger(int id) // host hook
        {
            return ints.TryGetValue(id, out int value) ? value : 0;
        }

        public void SetInteger(int id, int value)
        {
            ints[id] = value;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetTrigger(int id)
        {
            triggers.Add(id);
        }

        /// <summary>No state machine consumes triggers here, so the host does: true if it was set, and clears it.</summary>
        public bool ConsumeTrigger(string name) // host hook
        {
            return triggers.Remove(StringToHash(name));
        }

        /// <summary>Gives a state its tag, as the controller asset would. // host hook</summary>
        public void SetStateTag(string stateName, string tag) // host hook
        {
            stateTags[StringToHash(stateName)] = StringToHash(tag);
        }

        /// <summary>Makes the state current on the layer (-1: layer 0). // host hook</summary>
        public void Play(string stateName, int layer = -1) // host hook
        {
            states[Math.Max(layer, 0)] = StringToHash(stateName);
        }

        /// <summary>The state set by Play; before any Play a default info (shortNameHash 0).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!states.TryGetValue(layerIndex, out int hash))
            {
                return default(AnimatorStateInfo);
            }
            return new AnimatorStateInfo(hash, stateTags.TryGetValue(hash, out int tag) ? tag : 0);
        }

        /// <summary>Never in a transition: always the default info.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return default(AnimatorStateInfo);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }
}
