/*
 * Displays one building's stats in a HUD that follows the building on screen, and handles its
 * improve and level-up buttons. Setup binds the site and building and finds the BuildingBehaviour,
 * then runs UpdateState and Update once. Update repositions the HUD each frame, drives the
 * generation timer and level progress visuals, and decides when the hold and building-tap
 * tutorials appear. UpdateState rewrites texts, icons and button states, and in this file it runs
 * only from Setup. Improve buys the upgrade and counts down the hold tutorial, and LevelUp opens
 * the level-up view only when the building's level really changed.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class BuildingHUDStats: BuildingHUDBase
{
	public TextSource Total;
	public TextSource GenerationContinuous;

	public TextSource GenerationDiscrete;

	public TextSource CurrentLevel;

	public TextSource LevelUpCost;

	public Image Currency;

	public Image CostCurrency;

	public Graphic Timer;

	public PlayableDirector ContinuousTimer;

	public PlayableDirector LeveUpTimeline;

	public PlayableDirector GenerationUpgradeTimeline;

	public Graphic LevelProgress;

	public Button ImproveButton;

	public Button LevelUpButton;

	public BuildingSite Site;

	public Building Building;

	public GameObject TapTutorial;
	public GameObject HoldTutorial;
	public GameObject BuildingTapTutorial;
	
	int holdTutorialCount;
	/// <summary>
	/// Number of improve presses the hold tutorial asks for, and also how many consecutive levels
	/// CanAffordMultipleUpdates adds up.
	/// </summary>
	int holdTutorialUpdates = 10;

	public AudioEvent[] CurrencyAudio;
	public AudioSource CurrencyAudioSource;

	public ParticleSystem ExchangeTap;
	public Transform[] ExchangeSources;
	public Transform ExchangeTarget;

	public BuildingBehaviour BuildingBehaviour;

	public override void Start()
	{
		base.Start();
		TapTutorial.SetActive(false);
		HoldTutorial.SetActive(false);
		BuildingTapTutorial.SetActive(false);
		ImproveButton.onClick.AddListener(Improve);
		LevelUpButton.onClick.AddListener(LevelUp);
	}
	/// <summary>
	/// The fields must be set before UpdateState and Update, because both dereference Building and
	/// BuildingBehaviour. Calling Update here places the HUD at once instead of on the next frame.
	/// </summary>
	public void Setup(BuildingSite site, Building building)
	{
		Building = building;
		Site = site;
		BuildingBehaviour = Site.GetComponentInChildren<BuildingBehaviour>();
		UpdateState();
		Update();
	}

	protected override void Update()
	{
		base.Update();
		if (!Game.Instance.Ready) return;
		// Until Setup has bound both objects the HUD does nothing.
		if (Building == null || BuildingBehaviour == null) return;

		Position(BuildingBehaviour.StatsPivot.position);
		// Periods above 1.5 get a discrete timer whose alpha fills over the period: period 4 with
		// 1 second since the last generation gives alpha 0.25. Shorter periods hide it and loop
		// ContinuousTimer instead. The state checks keep Play and Stop from restarting the
		// timeline every frame.
		if (Building.GenerationPeriod > 1.5)
		{
			Timer.enabled = true;
			if (ContinuousTimer.state == PlayState.Playing)
			{
				ContinuousTimer.Stop();
			}
			var colour = Timer.color;
			colour.a = Mathf.Clamp01((float)(Building.SecondsSinceLastGeneration / Building.GenerationPeriod));
			Timer.color = colour;
		}
		else
		{
			Timer.enabled = false;
			if (ContinuousTimer.state != PlayState.Playing)
			{
				ContinuousTimer.Play();
			}
		}

		
		// LevelIterationProgress is used directly as the alpha, and the graphic is hidden at
		// exactly 0.
		var progressColour = LevelProgress.color;
		progressColour.a = Building.LevelIterationProgress;
		LevelProgress.color = progressColour;
		LevelProgress.enabled = Building.LevelIterationProgress > 0;
		
		
		// After the start tutorial, the hold tutorial appears on Workplace1 once the player can
		// afford holdTutorialUpdates improvements in a row, and the press counter is reset to that
		// number.
		if (!SaveManager.Current.HoldTutorialComplete && !HoldTutorial.activeSelf && SaveManager.Current.StartTutorialComplete)
		{
			if (Building.BuildingType.Name == "Workplace1" && CanAffordMultipleUpdates())
			{
				holdTutorialCount = holdTutorialUpdates;
				HoldTutorial.SetActive(true);
			}
		}

		// Needs the hold tutorial done and PlayTime above 20 * 60 (1200). It is shown only for
		// Workplace1.
		if (!SaveManager.Current.TapBuildingTutorialComplete && SaveManager.Current.HoldTutorialComplete && !BuildingTapTutorial.activeSelf && SaveManager.Current.PlayTime > 20 * 60)
		{
			if (Building.BuildingType.Name == "Workplace1")
			{
				BuildingTapTutorial.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Adds the improve costs of levels L through L+9 into the amount of level L's cost and checks
	/// that total. At level 3 that is levels 3 to 12.
	/// </summary>
	bool CanAffordMultipleUpdates()
	{
		
		var cost = Building.BuildingType.ImproveCostAtLevel(Building.ImprovementLevel);
		for (int i = Building.ImprovementLevel + 1; i < Building.ImprovementLevel + holdTutorialUpdates; i++)
		{
			cost.Amount += Building.BuildingType.ImproveCostAtLevel(i).Amount;
		}
		return Game.Instance.Incremental.CanAfford(cost);
	}
	
	/// <summary>
	/// Repositions again after every Update of this frame has run, so the HUD matches the pivot's
	/// final position.
	/// </summary>
	void LateUpdate()
	{
		if (!Game.Instance.Ready) return;
		if (Building == null || BuildingBehaviour == null) return;

		Position(BuildingBehaviour.StatsPivot.position);
	}

	public void UpdateState()
	{
		// The generation currency picks the icon. In single-currency mode the per-currency Total
		// is hidden.
		var perSecond = Building.GenerationCurrency(Game.Instance.Incremental);
		Currency.sprite = Game.Instance.GetCurrencySprite(perSecond);

		if (Game.Instance.Incremental.UseSingleCurrency)
		{
			Total.gameObject.SetActive(false);
		}
		else
		{
			Total.gameObject.SetActive(true);
			Total.SetBigNumShort("Total", Game.Instance.Incremental.GetAmount(perSecond).Amount);
			Total.Apply();
		}

		GuiHelper.FormatGenerationNoCurrency(GenerationContinuous, GenerationDiscrete, Building.GenerationPerPeriod(Game.Instance.Incremental), Building.GenerationPeriod);
		CurrentLevel.SetInteger("Level", Building.ImprovementLevel);
		CurrentLevel.Apply();

		var cost = Game.Instance.Incremental.GetPrice(Building.BuildingType.IncrementalUpgrade);
		CostCurrency.sprite = Game.Instance.GetCurrencySprite(cost.Currency);
		LevelUpCost.SetBigNumShort("Amount", cost.Amount);
		LevelUpCost.Apply();

		ImproveButton.interactable = Game.Instance.Incremental.CanBuy(Building.BuildingType.IncrementalUpgrade);
		// The raycast target follows interactable, so a disabled improve button stops catching
		// taps.
		ImproveButton.GetComponent<Image>().raycastTarget = ImproveButton.interactable;



		// SetActive is called only when the visibility actually differs.
		if (LevelUpButton.gameObject.activeSelf != Building.CanLevelUp)
		{
			LevelUpButton.gameObject.SetActive(Building.CanLevelUp);
		}
	}
	
	public void Tap()
	{
		if (BuildingTapTutorial.activeSelf)
		{
			BuildingTapTutorial.SetActive(false);
			SaveManager.Current.TapBuildingTutorialComplete = true;
		}
	}

	void Improve()
	{
		if (Building == null) return;
		if (!Game.Instance.Incremental.CanBuy(Building.BuildingType.IncrementalUpgrade))
		{
			return;
		}
		
		// Only affordable presses reach this point, so each counted press is a real purchase.
		// After holdTutorialUpdates of them the tutorial closes and is saved as complete.
		if (HoldTutorial.activeSelf)
		{
			holdTutorialCount--;
			if (holdTutorialCount <= 0) {
				HoldTutorial.SetActive(false);
				SaveManager.Current.HoldTutorialComplete = true;
			}
		}

		Game.Instance.Incremental.Buy(Building.BuildingType.IncrementalUpgrade);
		// Stop before Play restarts the timeline from the beginning even if it is still playing.
		LeveUpTimeline.Stop();
		LeveUpTimeline.Play();

		// Single-currency mode always uses Money's audio slot. Otherwise the cost currency's enum value
		// picks the slot. Out-of-range or empty slots stay silent, and no new sound starts while
		// one is playing.
		var currencyIndex = Game.Instance.Incremental.UseSingleCurrency ? (int)IncrementalCurrency.Money : (int)Building.BuildingType.CostCurrency;
		
		if (currencyIndex < CurrencyAudio.Length && CurrencyAudio[currencyIndex] != null && !CurrencyAudioSource.isPlaying)
		{
			CurrencyAudio[currencyIndex].Play(CurrencyAudioSource);
		}
	}
	
	public void LevelUp()
	{
		// If Building.LevelUp leaves LevelIterations unchanged, no level-up view is pushed.
		int levelBefore = Building.LevelIterations;
		Building.LevelUp();
		if (levelBefore != Building.LevelIterations) {
			Gui.Views.BuildingLevelUp.Push(BuildingBehaviour, Site);
		}
	}
}
