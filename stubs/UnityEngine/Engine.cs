// Stand-in for Unity's camera, rendering, physics, canvas group, audio, particle and animator components.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f);

        // No scene is drawn here: the target is filled with the background colour.
        public void Render()
        {
            if (targetTexture != null) Array.Fill(targetTexture.pixels, backgroundColor);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = 2 * l.z * (float)Math.Tan(fieldOfView * Math.PI / 360);
            return new Vector3(0.5f + l.x / (h * Screen.width / Screen.height), 0.5f + l.y / h, l.z);
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class Material : Object { }

    public struct RaycastHit
    {
        public float distance;
    }

    // No colliders exist here, so casts never hit.
    public static class Physics
    {
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default(RaycastHit);
            return false;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float minDistance = 1, maxDistance = 500;
        [NonSerialized] float endTime = -1;

        public bool isPlaying { get { return Time.time < endTime; } }

        public void Play() { PlayDelayed(0); }

        public void PlayDelayed(float delay)
        {
            // Without a clip this stub still reports playing for one second, while Unity plays
            // nothing, so isPlaying stays false.
            endTime = Time.time + delay + (clip != null ? clip.length : 1);
        }
    }

    public class AudioListener : Behaviour { }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        /// <summary>
        /// Ignores both arguments, so no parameter is set and no transition follows; Unity's
        /// Animator stores the bool.
        /// </summary>
        public void SetBool(string name, bool value) { }
    }
}
