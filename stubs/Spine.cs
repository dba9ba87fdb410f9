// Stand-in for the Spine skeletal animation runtime (spine-unity): plain replacement so the game's
// scripts run without it. The data is blank: every skin, bone, slot, attachment and region asked for
// exists, empty, from its first lookup; every animation lasts Animation.BlankDuration and has no events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        /// <summary>The length of every animation in the blank data, in seconds.</summary>
        public const float BlankDuration = 1f;

        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public float Duration => BlankDuration;
    }

    public class TrackEntry
    {
        public TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; private set; }
        public bool Loop { get; }
        public float TrackTime { get; set; }
        public float AnimationEnd => Animation.Duration;
        /// <summary>True once the entry has played to its end (a looping one: once round).</summary>
        public bool IsComplete { get; internal set; }
    }

    public class EventData
    {
        public string Name { get; }
    }

    public class Event
    {
        public EventData Data { get; }
    }

    /// <summary>Per track: the current entry and the queue of entries added after it.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        /// <summary>Raised by animation events; the blank data has none.</summary>
#pragma warning disable CS0067
        public event TrackEntryEventDelegate Event;

        private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, Queue<TrackEntry>> queues = new Dictionary<int, Queue<TrackEntry>>();

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            current.TryGetValue(trackIndex, out entry);
            return entry;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Queue(trackIndex).Clear();
            return current[trackIndex] = new TrackEntry(new Animation(animationName), loop);
        }

        /// <summary>Queues an entry that starts when the last one ends (every caller passes a delay of 0).</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(new Animation(animationName), loop);
            if (GetCurrent(trackIndex) == null)
            {
                current[trackIndex] = entry;
            }
            else
            {
                Queue(trackIndex).Enqueue(entry);
            }
            return entry;
        }

        /// <summary>Advances every track by delta seconds: ended entries give way to queued ones, looping ones wrap.</summary>
        public void Update(float delta)
        {
            foreach (int track in new List<int>(current.Keys))
            {
                TrackEntry entry = current[track];
                Queue<TrackEntry> queue = Queue(track);
                entry.TrackTime += delta;
                while (true)
                {
                    entry.IsComplete |= entry.TrackTime >= entry.AnimationEnd;
                    if (queue.Count == 0 || entry.TrackTime < entry.AnimationEnd)
                    {
                        break;
                    }
                    TrackEntry next = queue.Dequeue();
                    next.TrackTime = entry.TrackTime - entry.AnimationEnd;
                    entry = current[track] = next;
                }
                if (entry.Loop && entry.TrackTime >= entry.AnimationEnd)
                {
                    entry.TrackTime %= entry.AnimationEnd;
                }
            }
        }

        private Queue<TrackEntry> Queue(int trackIndex)
        {
            Queue<TrackEntry> queue;
            if (!queues.TryGetValue(trackIndex, out queue))
            {
                queues[trackIndex] = queue = new Queue<TrackEntry>();
            }
            return queue;
        }
    }

    internal static class Blank
    {
        /// <summary>Finds the named item, adding an empty one on the first lookup.</summary>
        public static T Find<T>(Dictionary<string, T> items, string name, Func<string, T> create)
        {
            T item;
            if (!items.TryGetValue(name, out item))
            {
                items[name] = item = create(name);
            }
            return item;
        }
    }

    public class SkeletonData
    {
        private readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        public Skin FindSkin(string skinName)
        {
            return Blank.Find(skins, skinName, name => new Skin(name));
        }
    }

    public class Skeleton
    {
        private readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

        public Skeleton(SkeletonData data)
        {
            Data = data;
            Slots = new List<Slot>();
        }

        public SkeletonData Data { get; private set; }
        public List<Slot> Slots { get; private set; }
        /// <summary>The skin last set; its Name tells which bird is shown.</summary>
        public Skin Skin { get; private set; }

        public void SetSkin(string skinName)
        {
            SetSkin(Data.FindSkin(skinName));
        }

        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
        }

        public Bone FindBone(string boneName)
        {
            return Blank.Find(bones, boneName, name => new Bone());
        }

        public int FindSlotIndex(string slotName)
        {
            int index = Slots.FindIndex(slot => slot.Data.Name == slotName);
            if (index < 0)
            {
                Slots.Add(new Slot(new SlotData(slotName)));
                index = Slots.Count - 1;
            }
            return index;
        }
    }

    public class Bone
    {
        public float Rotation { get; set; }
    }

    public enum BlendMode
    {
        Normal,
        Multiply
    }

    public class SlotData
    {
        public SlotData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public BlendMode BlendMode { get; set; }
    }

    public class Slot
    {
        public Slot(SlotData data)
        {
            Data = data;
        }

        public SlotData Data { get; private set; }
    }

    public class Skin
    {
        private readonly Dictionary<string, Attachment> attachments = new Dictionary<string, Attachment>();

        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            return Blank.Find(attachments, slotIndex + "/" + name, key => new Attachment(name));
        }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[slotIndex + "/" + name] = attachment;
        }
    }

    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class AtlasRegion
    {
    }

    public class Atlas
    {
        private readonly Dictionary<string, AtlasRegion> regions = new Dictionary<string, AtlasRegion>();

        public AtlasRegion FindRegion(string name)
        {
            return Blank.Find(regions, name, regionName => new AtlasRegion());
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset
    {
        private readonly Atlas[] atlases = { new Atlas() };

        public Atlas[] GetAtlasArray()
        {
            return atlases;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        /// <summary>Null until Initialize; the Skeleton property initializes first.</summary>
        [NonSerialized]
        public Skeleton skeleton;

        public Dictionary<Slot, Material> CustomSlotMaterials { get; } = new Dictionary<Slot, Material>();

        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        /// <summary>Builds the skeleton unless it exists and overwrite is false.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (skeleton == null || overwrite)
            {
                skeleton = new Skeleton(new SkeletonData());
            }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;
        private AnimationState state;

        public AnimationState AnimationState { get { Initialize(false); return state; } }

        /// <summary>The animation on track 0.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
        }

        /// <summary>Builds the skeleton and the state.</summary>
        public override void Initialize(bool overwrite)
        {
            base.Initialize(overwrite);
            if (state == null || overwrite)
            {
                state = new AnimationState();
            }
        }

        /// <summary>Called by the engine each frame.</summary>
        public void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float delta)
        {
            AnimationState.Update(delta * timeScale);
        }
    }

    /// <summary>The UI version of SkeletonAnimation.</summary>
    public class SkeletonGraphic : MonoBehaviour
    {
        public float timeScale = 1f;
        public Color color = Color.white;
        private readonly SkeletonDataAsset skeletonDataAsset = new SkeletonDataAsset();
        private Skeleton skeleton;
        private AnimationState state;

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;

        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        public AnimationState AnimationState { get { Initialize(false); return state; } }

        /// <summary>Drops the skeleton and the state; the next Initialize builds fresh ones.</summary>
        public void Clear()
        {
            skeleton = null;
            state = null;
        }

        public void Initialize(bool overwrite)
        {
            if (state == null || overwrite)
            {
                skeleton = new Skeleton(new SkeletonData());
                state = new AnimationState();
            }
        }

        /// <summary>Called by the engine each frame.</summary>
        public void Update()
        {
            AnimationState.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>Keeps a UI object on a bone of a SkeletonGraphic; the blank bones never move.</summary>
    public class BoneFollowerGraphic : MonoBehaviour
    {
    }

    public class WaitForSpineAnimationComplete : CustomYieldInstruction
    {
        private readonly TrackEntry trackEntry;

        public WaitForSpineAnimationComplete(TrackEntry trackEntry)
        {
            this.trackEntry = trackEntry;
        }

        public override bool keepWaiting => !trackEntry.IsComplete;
    }
}

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentExtensions
    {
        public static Attachment GetClone(this Attachment attachment, bool cloneMeshesAsLinked)
        {
            return new Attachment(attachment.Name);
        }

        /// <summary>The blank data has no pixels to take from the region.</summary>
        public static void SetRegion(this Attachment attachment, AtlasRegion region, bool updateOffset)
        {
        }
    }
}
