// Stand-in for the Spine runtime (Spine): animation state over named animations of a nominal length; skeleton, skins, slots and attachments as kept values.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        // Animations come without their data, so every named one lasts this long.
        public const float NominalDuration = 1f;

        public string Name { get; private set; }
        public float Duration { get; private set; }

        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }
    }

    public class TrackEntry
    {
        public float timeScale = 1f;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }
        public float Delay { get; set; }
        public float MixDuration { get; set; }
        public TrackEntry Next { get; internal set; }
        public float TimeScale { get { return timeScale; } set { timeScale = value; } }
        public float AnimationEnd { get { return Animation.Duration; } }
        public bool IsComplete { get { return TrackTime >= AnimationEnd; } }

        public event AnimationState.TrackEntryDelegate Complete;

        internal bool completedOnce;

        internal void OnComplete()
        {
            Complete?.Invoke(this);
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any name is accepted here, while the Spine runtime throws when the skeleton data has
            // no animation of that name.
            TrackEntry entry = NewEntry(trackIndex, new Animation(animationName, Animation.NominalDuration), loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = NewEntry(trackIndex, new Animation(animationName, Animation.NominalDuration), loop);
            TrackEntry last = trackIndex < tracks.Count ? tracks[trackIndex] : null;
            if (last == null)
            {
                entry.Delay = Math.Max(delay, 0f);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.Next != null) last = last.Next;
            // A delay of zero or less counts from the end of the entry before.
            if (delay <= 0f) delay = Math.Max(delay + last.AnimationEnd - entry.MixDuration, 0f);
            entry.Delay = delay;
            last.Next = entry;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            TrackEntry entry = NewEntry(trackIndex, new Animation("<empty>", 0f), false);
            entry.MixDuration = mixDuration;
            // There is no mixing: the entry before is dropped at once, while Spine fades it out
            // over mixDuration.
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                if (tracks[i] != null) UpdateTrack(i, delta);
            }
        }

        private void UpdateTrack(int index, float delta)
        {
            TrackEntry entry = tracks[index];
            if (entry.Delay > 0f)
            {
                entry.Delay -= delta;
                if (entry.Delay > 0f) return;
                delta = -entry.Delay;
                entry.Delay = 0f;
            }
            float before = entry.TrackTime;
            entry.TrackTime += delta * entry.timeScale;
            float duration = entry.AnimationEnd;
            int completions;
            if (entry.Loop)
                completions = duration > 0f ? (int)Math.Floor(entry.TrackTime / duration) - (int)Math.Floor(before / duration) : 1;
            else
                completions = !entry.completedOnce && entry.TrackTime >= duration ? 1 : 0;
            for (int c = 0; c < completions; c++)
            {
                entry.completedOnce = true;
                entry.OnComplete();
                Complete?.Invoke(entry);
                if (GetCurrent(index) != entry) return; // a listener changed the track
            }
            TrackEntry next = entry.Next;
            if (next != null && entry.TrackTime >= next.Delay)
            {
                float rest = entry.timeScale > 0f ? (entry.TrackTime - next.Delay) / entry.timeScale : 0f;
                next.Delay = 0f;
                tracks[index] = next;
                UpdateTrack(index, rest);
            }
        }

        private static TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            return new TrackEntry { TrackIndex = trackIndex, Animation = animation, Loop = loop };
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
        }
    }

    public class Attachment
    {
        public string Name { get; private set; }

        public Attachment(string name)
        {
            Name = name;
        }
    }

    public class Skin
    {
        public string Name { get; private set; }

        // slot name -> attachment name -> attachment
        internal readonly Dictionary<string, Dictionary<string, Attachment>> attachments = new Dictionary<string, Dictionary<string, Attachment>>();

        public Skin(string name)
        {
            Name = name;
        }

        internal void SetAttachment(string slotName, string name, Attachment attachment)
        {
            Dictionary<string, Attachment> slot;
            if (!attachments.TryGetValue(slotName, out slot)) attachments[slotName] = slot = new Dictionary<string, Attachment>();
            slot[name] = attachment;
        }

        internal Attachment GetAttachment(string slotName, string name)
        {
            Dictionary<string, Attachment> slot;
            Attachment attachment;
            return name != null && attachments.TryGetValue(slotName, out slot) && slot.TryGetValue(name, out attachment) ? attachment : null;
        }

        internal Attachment FirstAttachment(string slotName)
        {
            Dictionary<string, Attachment> slot;
            if (attachments.TryGetValue(slotName, out slot)) foreach (Attachment a in slot.Values) return a;
            return null;
        }
    }

    public class Slot
    {
        public string Name { get; private set; }
        public Skeleton Skeleton { get; private set; }
        public Attachment Attachment { get; set; }

        public Slot(string name, Skeleton skeleton)
        {
            Name = name;
            Skeleton = skeleton;
        }

        internal void SetToSetupPose()
        {
            // Spine restores the attachment named in the slot's setup data. Here the first
            // attachment found for the slot name in the current skin is used, then the one in the
            // default skin, otherwise null.
            Attachment = (Skeleton.Skin != null ? Skeleton.Skin.FirstAttachment(Name) : null) ?? Skeleton.Data.DefaultSkin.FirstAttachment(Name);
        }
    }

    public class SkeletonData
    {
        private readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        public Skin DefaultSkin { get; private set; }

        public SkeletonData()
        {
            DefaultSkin = new Skin("default");
            skins["default"] = DefaultSkin;
        }

        // The skins' data is not at hand: a named skin is made the first time it is asked for, then kept.
        public Skin FindSkin(string skinName)
        {
            if (skinName == null) return null;
            Skin skin;
            // Spine's FindSkin gives null for a name the data lacks. Here any name gives a skin,
            // which stays empty until attachments are set in it.
            if (!skins.TryGetValue(skinName, out skin)) skins[skinName] = skin = new Skin(skinName);
            return skin;
        }
    }

    public class Skeleton
    {
        private readonly List<Slot> slots = new List<Slot>();
        private Skin skin;

        public SkeletonData Data { get; private set; }
        public float R = 1f, G = 1f, B = 1f, A = 1f;
        public bool FlipX;

        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public Skin Skin
        {
            get { return skin; }
            set { SetSkin(value); }
        }

        public Slot FindSlot(string slotName)
        {
            foreach (Slot s in slots)
            {
                if (s.Name == slotName) return s;
            }
            // Spine's FindSlot gives null for an unknown slot name. Here a slot is made and kept,
            // starting with no attachment.
            Slot slot = new Slot(slotName, this);
            slots.Add(slot);
            return slot;
        }

        public void SetSkin(string skinName)
        {
            // This never fails, because FindSkin makes any missing skin; Spine throws for a skin
            // name the data lacks.
            SetSkin(Data.FindSkin(skinName));
        }

        public void SetSkin(Skin newSkin)
        {
            // As Spine does: slots showing an attachment of the old skin get the new skin's attachment of that name.
            if (newSkin != null && skin != null)
            {
                foreach (Slot s in slots)
                {
                    if (s.Attachment != null && skin.GetAttachment(s.Name, s.Attachment.Name) == s.Attachment)
                    {
                        Attachment a = newSkin.GetAttachment(s.Name, s.Attachment.Name);
                        if (a != null) s.Attachment = a;
                    }
                }
            }
            skin = newSkin;
        }

        public void SetSlotsToSetupPose()
        {
            foreach (Slot s in slots) s.SetToSetupPose();
        }

        public Attachment GetAttachment(string slotName, string attachmentName)
        {
            return (skin != null ? skin.GetAttachment(slotName, attachmentName) : null) ?? Data.DefaultSkin.GetAttachment(slotName, attachmentName);
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            Attachment attachment = null;
            if (attachmentName != null)
            {
                attachment = GetAttachment(slotName, attachmentName);
                if (attachment == null)
                {
                    // Spine throws when no skin holds the attachment. Here it is made and put in
                    // the default skin, so later lookups of that slot and name find it.
                    attachment = new Attachment(attachmentName);
                    Data.DefaultSkin.SetAttachment(slotName, attachmentName, attachment);
                }
            }
            FindSlot(slotName).Attachment = attachment;
        }
    }
}
