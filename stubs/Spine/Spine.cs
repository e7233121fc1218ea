// Stand-in for the Spine skeletal animation runtime (namespaces Spine and Spine.Unity). Nothing
// is drawn: an AnimationState plays named animations on tracks in real time and raises Complete
// each time one reaches its end. SkeletonGraphic advances its state every frame.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;
    }

    public class TrackEntry
    {
        public int trackIndex;
        public Animation animation;
        public bool loop;
        public float trackTime;
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class AnimationState
    {
        private Dictionary<int, TrackEntry> m_Tracks = new Dictionary<int, TrackEntry>();

        public event TrackEntryDelegate Complete;

        /// <summary>
        /// Replaces what plays on the track. Every animation lasts a second: Complete is raised
        /// after it (every second when looping).
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry();
            entry.trackIndex = trackIndex;
            entry.animation = new Animation { name = animationName, duration = 1f };
            entry.loop = loop;
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            foreach (TrackEntry entry in new List<TrackEntry>(m_Tracks.Values))
            {
                entry.trackTime += delta;
                if (entry.trackTime < entry.animation.duration)
                {
                    continue;
                }
                if (entry.loop && entry.animation.duration > 0f)
                {
                    entry.trackTime -= entry.animation.duration;
                }
                else if (m_Tracks[entry.trackIndex] == entry)
                {
                    m_Tracks.Remove(entry.trackIndex);
                }
                Complete?.Invoke(entry);
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        private AnimationState m_AnimationState = new AnimationState();

        public AnimationState AnimationState
        {
            get { return m_AnimationState; }
        }

        void Update()
        {
            m_AnimationState.Update(Time.deltaTime);
        }
    }
}
