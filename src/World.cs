/*
 * Mirrors the incremental state in the scene. World.Setup places a building model on each site
 * whose building exists, spawns any dinos not yet shown and offers the next site to build; unlocks
 * refresh that offer. Grid picks free points on the planet's sphere, which dinos use to start and
 * to wander. WorldCamera copies a target's pose each frame. BuildingBehaviour shows the model for
 * its building's level, and DinoBehaviour walks between points and wears the clothes of the
 * current age.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;

/// <summary>
/// The small planet: its building sites, the dinos walking on it and the housing.
/// </summary>
public class World : MonoBehaviour
{
    public BuildingSite[] BuildingSites;
    public List<DinoBehaviour> Dinos = new List<DinoBehaviour>();
    public Housing Housing;
    public Grid Grid;
    public GameObject AsteroidPromptCamera;
    public BuildingBehaviour BuildingPrefab;

    /// <summary>
    /// Places the buildings and dinos of the current state and offers the next site to build.
    /// </summary>
    public void Setup()
    {
        foreach (BuildingSite site in BuildingSites)
        {
            if (site.BuildingBehaviour != null)
            {
                // Old models are removed first, so running Setup again leaves no doubles and sites
                // whose building is gone end up empty.
                Destroy(site.BuildingBehaviour.gameObject);
            }
            Building building = Game.Instance.Incremental.GetBuildingOfType(BuildingTypes.ByName(site.BuildingType));
            if (building != null)
            {
                Place(site, building);
            }
        }
        // Counting from the dinos already shown spawns only new dino states; Setup never removes
        // dinos.
        for (int i = Dinos.Count; i < Game.Instance.Incremental.DinoStates.Count; i++)
        {
            AddDino(Game.Instance.Incremental.DinoStates[i]);
        }
        UpdateSites();
        // Removing before adding keeps a single handler however often Setup runs.
        Game.Instance.Incremental.OnUnlock -= OnUnlock;
        Game.Instance.Incremental.OnUnlock += OnUnlock;
    }

    void OnUnlock(IncrementalUpgrade upgrade)
    {
        UpdateSites();
    }

    /// <summary>
    /// Puts the just built building on its site and plays its create sequence.
    /// </summary>
    public void SpawnBuilding(string typeName)
    {
        foreach (BuildingSite site in BuildingSites)
        {
            // Every site of this type gets a model and its own create view.
            if (site.BuildingType == typeName)
            {
                BuildingBehaviour behaviour = Place(site, Game.Instance.Incremental.GetBuildingOfType(BuildingTypes.ByName(typeName)));
                Gui.Views.BuildingCreate.Push(behaviour, site);
            }
        }
    }

    BuildingBehaviour Place(BuildingSite site, Building building)
    {
        BuildingBehaviour behaviour = Instantiate(BuildingPrefab, site.transform.position, site.transform.rotation, site.transform);
        // The copy is activated whatever the prefab's own active state.
        behaviour.gameObject.SetActive(true);
        behaviour.Building = building;
        behaviour.UpdateLevelIteration();
        return behaviour;
    }

    /// <summary>
    /// Only the first site without a building shows its build button.
    /// </summary>
    void UpdateSites()
    {
        // Only the first empty site is offered: with site A built and B and C empty, only B shows
        // its build button.
        bool offered = false;
        foreach (BuildingSite site in BuildingSites)
        {
            BuildingType type = BuildingTypes.ByName(site.BuildingType);
            bool next = !offered && Game.Instance.Incremental.GetBuildingOfType(type) == null;
            site.BuildHUD.gameObject.SetActive(next);
            if (next)
            {
                site.BuildHUD.Setup(site, type);
                offered = true;
            }
        }
    }

    public DinoBehaviour AddDino(DinoState state)
    {
        GameObject prefab = Game.Instance.FindDinoPrefab(state.Name);
        DinoBehaviour dino = Instantiate(prefab, prefab.transform.position, prefab.transform.rotation, transform).GetComponent<DinoBehaviour>();
        dino.gameObject.SetActive(true);
        dino.Dino = global::Dinos.ByName(state.Name);
        dino.world = this;
        // The dino starts on a free spot and then walks from there.
        dino.SpherePosition = Grid.ChooseRandomEmptyPosition();
        dino.transform.position = dino.SpherePosition;
        dino.UpdateClothes();
        dino.StartMoving();
        this.Dinos.Add(dino);
        return dino;
    }
}

/// <summary>
/// Picks free spots on the planet's surface, away from sites and other dinos.
/// </summary>
public class Grid : MonoBehaviour
{
    public float Radius = 20f;
    public float Spacing = 3f;

    System.Random random = new System.Random();

    public Vector3 ChooseRandomEmptyPosition()
    {
        Vector3 position = Vector3.up * Radius;
        // After 20 crowded tries the last candidate is used anyway.
        for (int tries = 0; tries < 20; tries++)
        {
            // x and y fall in [-0.5, 0.5) and z in (-1, 0], then the vector is scaled to the
            // radius, so z is never positive and points stay on that half of the sphere.
            position = new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, -(float)random.NextDouble()).normalized * Radius;
            if (IsEmpty(position)) break;
        }
        return position;
    }

    bool IsEmpty(Vector3 position)
    {
        World world = Game.Instance.World;
        foreach (DinoBehaviour dino in world.Dinos)
        {
            // Dinos are compared by their target points, not where they currently stand.
            if (Vector3.Distance(dino.SpherePosition, position) < Spacing) return false;
        }
        foreach (BuildingSite site in world.BuildingSites)
        {
            if (Vector3.Distance(site.transform.position, position) < Spacing) return false;
        }
        return true;
    }
}

/// <summary>
/// The world's camera. It sits on this object, or on CustomFollow while a view sets one.
/// </summary>
public class WorldCamera : MonoBehaviour
{
    public Camera Camera;
    public AudioListener AudioListener;
    public Camera CustomFollow;

    /// <summary>0 zoomed in, 1 zoomed out.</summary>
    public float DistanceAlpha = 1f;

    void LateUpdate()
    {
        // Done in LateUpdate so the camera follows the target's pose after this frame's movement.
        Transform target = CustomFollow != null ? CustomFollow.transform : transform;
        Camera.transform.position = target.position;
        Camera.transform.rotation = target.rotation;
        if (CustomFollow == null)
        {
            AudioListener.transform.localPosition = Vector3.zero;
        }
    }
}

public class BuildingSite : MonoBehaviour
{
    public string BuildingType;
    public Transform ExchangePivot;
    public BuildingHUDNew BuildHUD;
    public PlayableDirector UpgradeTimeline;
    public PlayableDirector CreateTimeline;

    public BuildingBehaviour BuildingBehaviour
    {
        get { return GetComponentInChildren<BuildingBehaviour>(); }
    }

    public void PlayUpgrade()
    {
        // Stopping first makes a timeline that is already playing restart from its beginning.
        UpgradeTimeline.Stop();
        UpgradeTimeline.Play();
    }

    public void PlayCreate()
    {
        CreateTimeline.Stop();
        CreateTimeline.Play();
    }
}

/// <summary>
/// A building on its site: one model per level iteration, its sound, and a tap that reaches its HUD.
/// </summary>
public class BuildingBehaviour : MonoBehaviour, IPointerClickHandler
{
    public Building Building;
    public Transform StatsPivot;
    public GameObject[] Levels;
    public AudioSource AudioSource;
    public float AudioMinDistance = 1f;
    public float AudioMaxDistance = 30f;

    public void SetAudioSourceRange(float min, float max)
    {
        AudioSource.minDistance = min;
        AudioSource.maxDistance = max;
    }

    public void ResetAudioSourceRange()
    {
        SetAudioSourceRange(AudioMinDistance, AudioMaxDistance);
    }

    public void UpdateLevelIteration()
    {
        // Levels past the last model keep showing it: with 5 models and 7 iterations, model 4 is
        // shown.
        int shown = Math.Min(Building.LevelIterations, Levels.Length - 1);
        for (int i = 0; i < Levels.Length; i++)
        {
            Levels[i].SetActive(i == shown);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A tap only does something when the stats view has a HUD for this building.
        BuildingHUDStats hud = Gui.Views.BuildingStats.GetBuildingHud(Building);
        if (hud != null)
        {
            hud.Tap();
        }
    }
}

/// <summary>
/// A dino that wanders between free spots, dressed for the current age.
/// </summary>
public class DinoBehaviour : MonoBehaviour
{
    public Dino Dino;
    public Animator Animator;
    public AudioSource UnlockAudio;
    public GameObject[] Clothes;
    public float Speed = 2f;
    public Vector3 SpherePosition;
    /// <summary>
    /// Set by World.AddDino; not serialized.
    /// </summary>
    [NonSerialized] public World world;

    bool moving;

    public void StopMoving()
    {
        moving = false;
        Animator.SetBool("walk", false);
    }

    public void StartMoving()
    {
        moving = true;
    }

    void Update()
    {
        if (!moving) return;
        Vector3 way = SpherePosition - transform.position;
        float step = Speed * Time.deltaTime;
        // When the target is within one step the dino lands on it and picks a new one; otherwise
        // it moves one step, Speed times the frame time.
        if (way.magnitude <= step)
        {
            transform.position = SpherePosition;
            SpherePosition = world.Grid.ChooseRandomEmptyPosition();
        }
        else
        {
            transform.position += way.normalized * step;
        }
        // The walk flag is set every moving frame, which undoes StopMoving's false only while
        // moving is true.
        Animator.SetBool("walk", true);
    }

    public void UpdateClothes()
    {
        // The current age's index picks the outfit; if there are more ages than outfits, none is
        // shown.
        int age = Array.IndexOf(Ages.List, Game.Instance.Incremental.LastUnlockedAge());
        for (int i = 0; i < Clothes.Length; i++)
        {
            Clothes[i].SetActive(i == age);
        }
    }
}
