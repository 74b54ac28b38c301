/*
 * Small Unity helpers: clips that play in turn, finding or adding an AudioSource, a button that
 * repeats while held, layer numbers and masks, recursive transform search and relayering, a
 * per-type singleton base and a backup of a renderer's material.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A sound that plays its clips in turn on a given source.
/// </summary>
public class AudioEvent : UnityEngine.Object
{
    public AudioClip[] Clips = new AudioClip[0];

    /// <summary>
    /// Index of the clip to play next; it wraps so the clips cycle.
    /// </summary>
    int next;

    public void Play(AudioSource source)
    {
        Play(source, 0f);
    }

    public void Play(AudioSource source, float delay)
    {
        // With no clips the source replays whatever clip it already holds.
        if (Clips.Length > 0)
        {
            source.clip = Clips[next];
            next = (next + 1) % Clips.Length;
        }
        source.PlayDelayed(delay);
    }
}

public static class AudioManager
{
    public static AudioSource GetSource(GameObject gameObject)
    {
        AudioSource source = gameObject.GetComponent<AudioSource>();
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }
        return source;
    }
}

/// <summary>
/// A button that clicks on press and keeps clicking while held: FirstTap on press, then RepeatTap
/// every RepeatInterval once RepeatDelay has passed.
/// </summary>
public class RepeatButton : Button
{
    public float RepeatDelay = 0.4f;
    public float RepeatInterval = 0.1f;

    public event Action FirstTap;
    public event Action RepeatTap;

    bool held;
    float nextRepeat;

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!IsInteractable()) return;
        held = true;
        // With the defaults the first repeat comes 0.4 s after the press, then one every 0.1 s.
        nextRepeat = Time.time + RepeatDelay;
        if (FirstTap != null) FirstTap();
        // The press clicks at once, so OnPointerClick must not click again.
        onClick.Invoke();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        held = false;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The click came with the press.
    }

    void Update()
    {
        if (!held || Time.time < nextRepeat) return;
        // The next time is advanced from the schedule rather than from now, keeping a steady rate.
        // It also advances while the button is not interactable, so those repeats are skipped
        // rather than queued.
        nextRepeat += RepeatInterval;
        if (!IsInteractable()) return;
        if (RepeatTap != null) RepeatTap();
        onClick.Invoke();
    }
}

public static class Layer
{
    public const int Dino = 8;
    public const int DinoUnlock = 9;
    public const int Building = 10;
    /// <summary>
    /// Masks for physics queries: layer 8 gives 256, layer 10 gives 1024.
    /// </summary>
    public const int DinoMask = 1 << Dino;
    public const int BuildingMask = 1 << Building;
}

public static class TransformExtensions
{
    /// <summary>
    /// Depth-first in child order; the transform itself is not checked, and the first match wins.
    /// </summary>
    public static Transform FindRecursive(this Transform transform, string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == name) return child;
            Transform found = child.FindRecursive(name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Sets the layer on the transform itself and on every descendant.
    /// </summary>
    public static void ChangeLayer(this Transform transform, int layer)
    {
        transform.gameObject.layer = layer;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).ChangeLayer(layer);
        }
    }
}

/// <summary>
/// One instance per type: the one in the scene, or one made on first use.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // With no instance yet, a new GameObject named after the type is made to hold one.
                instance = (T)new GameObject(typeof(T).Name).AddComponent(typeof(T));
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            // The first instance to wake keeps the slot; later ones do not replace it.
            instance = (T)this;
        }
    }
}

/// <summary>
/// Keeps a renderer's own material while another is shown in its place.
/// </summary>
public class MaterialBackup : MonoBehaviour
{
    public Material Original;

    public static void Backup(Renderer renderer)
    {
        // A second Backup keeps the first record, so the renderer's own material is not
        // overwritten by a shown replacement.
        if (renderer.GetComponent<MaterialBackup>() != null) return;
        renderer.gameObject.AddComponent<MaterialBackup>().Original = renderer.sharedMaterial;
    }

    public static void RestoreAll(GameObject gameObject)
    {
        foreach (MaterialBackup backup in gameObject.GetComponentsInChildren<MaterialBackup>(true))
        {
            backup.GetComponent<Renderer>().sharedMaterial = backup.Original;
            // Removing the backup lets the next Backup record afresh.
            Destroy(backup);
        }
    }
}
