// Stand-in for the Unity engine: the built-in components the scripts touch (Animation, renderers, colliders, Camera), with no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        internal AnimationClip(string name) { this.name = name; }
    }

    /// <summary>Keeps clips by name and which one plays; nothing moves.</summary>
    public sealed class Animation : Behaviour
    {
        readonly List<AnimationClip> m_Clips = new List<AnimationClip>();
        readonly List<string> m_Names = new List<string>();
        public AnimationClip clip;
        [System.NonSerialized] string m_Playing;

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_Names.IndexOf(newName);
            if (i >= 0) m_Clips[i] = clip;
            else { m_Names.Add(newName); m_Clips.Add(clip); }
            if (this.clip == null) this.clip = clip;
        }

        public AnimationClip GetClip(string name)
        {
            int i = m_Names.IndexOf(name);
            return i >= 0 ? m_Clips[i] : null;
        }

        /// <summary>Plays the default clip; false when there is none.</summary>
        public bool Play()
        {
            if (clip == null) return false;
            int i = m_Clips.IndexOf(clip);
            m_Playing = i >= 0 ? m_Names[i] : clip.name;
            return true;
        }

        /// <summary>
        /// Private in this stub, while Unity's Play(string) is public, so outside code reaches a
        /// named clip only through CrossFade.
        /// </summary>
        bool Play(string animation)
        {
            if (GetClip(animation) == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Playing = animation;
            return true;
        }

        /// <summary>
        /// Unity blends into the clip over a fade time; this stub drops the fade and switches the
        /// playing name at once, warning as Play does when no clip has that name.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }

        public void Stop() { m_Playing = null; }
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
    }

    public class Collider : Component
    {
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
    }

    public sealed class Camera : Behaviour
    {
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;

        /// <summary>The first enabled camera on an active object (there are no tags here).</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                    if (((Camera)o).enabled) return (Camera)o;
                return null;
            }
        }

        /// <summary>No projection: the position as is.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }
}
