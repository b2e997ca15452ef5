// Stand-in for spine-unity (Spine.Unity): SkeletonAnimation ticks its AnimationState each frame; bone followers, attributes and skin tools keep values.
using System;
using System.Collections;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        [NonSerialized] private Skeleton m_skeleton;

        public Skeleton Skeleton
        {
            // The skeleton is built on first access from empty data. In spine-unity it stays null
            // until the renderer is initialised from its skeleton data asset.
            get { return m_skeleton ?? (m_skeleton = new Skeleton(new SkeletonData())); }
        }

        public Skeleton skeleton
        {
            get { return Skeleton; }
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;

        [NonSerialized] private AnimationState m_state;

        public AnimationState AnimationState
        {
            get { return m_state ?? (m_state = new AnimationState()); }
        }

        public AnimationState state
        {
            get { return AnimationState; }
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            AnimationState.Update(deltaTime * timeScale);
        }
    }

    public class BoneFollower : MonoBehaviour
    {
        public string boneName;
        public float zOffset;

        [NonSerialized] private SkeletonRenderer m_skeletonRenderer;

        public SkeletonRenderer SkeletonRenderer
        {
            get { return m_skeletonRenderer; }
            set { m_skeletonRenderer = value; }
        }

        public void SetBone(string name, float zPosOffset)
        {
            boneName = name;
            zOffset = zPosOffset;
        }
    }

    // Yield it from a coroutine to wait until the entry raises Complete.
    public class WaitForSpineAnimationComplete : IEnumerator
    {
        private bool m_done;

        public WaitForSpineAnimationComplete(TrackEntry trackEntry)
        {
            if (trackEntry != null) trackEntry.Complete += delegate { m_done = true; };
            else m_done = true;
        }

        public object Current { get { return null; } }
        public bool MoveNext() { return !m_done; }
        public void Reset() { m_done = false; }
    }

    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton skeleton)
        {
            return new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A);
        }

        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r;
            skeleton.G = color.g;
            skeleton.B = color.b;
            skeleton.A = color.a;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
        public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSkin : Attribute
    {
        public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) { }
    }
}

namespace Spine.Unity.AttachmentTools
{
    public static class SkinUtilities
    {
        // Adds every attachment of the source skin to the destination skin.
        public static void Append(this Skin destination, Skin source)
        {
            if (source == null) return;
            foreach (var slot in source.attachments)
            {
                foreach (var entry in slot.Value) destination.SetAttachment(slot.Key, entry.Key, entry.Value);
            }
        }
    }
}
