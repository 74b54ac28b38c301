/*
 * List entry for one dino type. Setup fills in the name, instantiates a preview model under
 * MeshContainer, dresses it and subscribes to Incremental.OnChange. UpdateState counts the owned
 * dinos of this type and shows their combined first multiplier as the description. Update scrubs
 * FocusTimeline by hand, forward while Focus is set and back otherwise.
 */
using UnityEngine;
using UnityEngine.Playables;
using TMPro;

public class DinoListItem: MonoBehaviour
{
	public Dino Dino;
	public TMP_Text NameText;
	public TextSource CountText;
	public TMP_Text DescriptionText;
	public Transform MeshContainer;
	public PlayableDirector FocusTimeline;
	public bool Focus;

	public DinoBehaviour DinoBehaviour;

	IncrementalMultiplierFrozen lastMultiplier;

	public void Setup(Dino dino)
	{
		Dino = dino;
		LocalizationHelper.LocalizeFont(NameText);
		NameText.text = dino.DisplayName;

		var meshInstance = Instantiate(Game.Instance.FindDinoPrefab(dino.Name));
		meshInstance.gameObject.SetActive(true);
		meshInstance.transform.parent = MeshContainer;
		meshInstance.transform.localPosition = Vector3.zero;
		meshInstance.transform.localScale = Vector3.one * 30;
		meshInstance.transform.localRotation = Quaternion.AngleAxis(35, Vector3.up);
		foreach (var renderer in meshInstance.GetComponentsInChildren<Renderer>(true))
		{
			// Every renderer, inactive ones included, is moved onto the container's layer.
			renderer.gameObject.layer = MeshContainer.gameObject.layer;
		}

		DinoBehaviour = meshInstance.GetComponent<DinoBehaviour>();
		UpdateClothes();

		// Removing before adding keeps repeated Setup calls from subscribing twice.
		Game.Instance.Incremental.OnChange -= UpdateState;
		Game.Instance.Incremental.OnChange += UpdateState;

		LocalizationHelper.LocalizeFont(DescriptionText);
		DescriptionText.text = string.Empty;
		
		UpdateState();
	}

	void Start()
	{
		// Evaluating at time 0 applies the unfocused pose before the first Update.
		FocusTimeline.time = 0;
		FocusTimeline.Evaluate();
	}

	void Update()
	{
		// Time moves by deltaTime toward duration while focused and back toward 0 otherwise, so
		// losing focus mid-way plays the timeline in reverse from that point.
		if (Focus && FocusTimeline.time < FocusTimeline.duration)
		{
			FocusTimeline.time += Time.deltaTime;
			FocusTimeline.Evaluate();
		}
		else if (!Focus && FocusTimeline.time > 0)
		{
			FocusTimeline.time -= Time.deltaTime;
			FocusTimeline.Evaluate();
		}
	}

	void OnEnable()
	{
		UpdateState();
	}

	void UpdateState()
	{
		// Changes made while inactive are skipped here, and OnEnable catches up.
		if (!gameObject.activeInHierarchy) return;
		var count = 0;
		var multiplier = new IncrementalMultiplierFrozen();
		for (int i = 0; i < Game.Instance.Incremental.DinoStates.Count; i++)
		{
			var dinoState = Game.Instance.Incremental.DinoStates[i];
			if (dinoState.Name == Dino.Name)
			{
				count++;
				// A Value of 0 marks an empty multiplier, so the first match is copied and later
				// matches are combined with Add.
				if (multiplier.Value == 0)
				{
					multiplier = dinoState.Multipliers[0];
				}
				else
				{
					multiplier = IncrementalMultiplierFrozen.Add(multiplier, dinoState.Multipliers[0]);
				}
			}
		}
		// The description is rewritten only when the combined multiplier changes.
		if (lastMultiplier != multiplier)
		{
			DescriptionText.text = multiplier.Value == 0 ? string.Empty : multiplier.DisplayDescription;
			lastMultiplier = multiplier;
		}
		CountText.gameObject.SetActive(count > 0);
		CountText.SetInteger("Count", count);
	}

	public void UpdateClothes()
	{
		// The world reference is assigned before UpdateClothes is called on the preview.
		DinoBehaviour.world = Game.Instance.World;
		DinoBehaviour.UpdateClothes();
	}
}
