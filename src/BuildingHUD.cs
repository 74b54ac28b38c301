/*
 * Places world-anchored UI over buildings. A base class puts a pivot over a world point and scales
 * and fades it by depth and camera zoom. An exchange button trades part of one building's currency
 * into a neighbouring building's currency, and a build button buys a building for a site. A panel
 * destroys and rebuilds one stats HUD per built site, plus exchange buttons when bartering is on,
 * and forwards the incremental OnChange event to each HUD. Build calls Generate again so a newly
 * spawned building gets its HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using Incremental;
using System;
using I2.Loc;

public class BuildingHUDBase : GuiView {

    public RectTransform Pivot;
    public GameObject Content;
    public CanvasGroup CanvasGroup;
    public float ZOffset;
    public float MinScale = 0.3f;
    public float MaxScale = 1.0f;
    public float ScaleDistance = 30.0f;
    public float CloseUpScale = 1.5f;

    public void Position(Vector3 point)
    {
        // Viewport x and y run from 0 to 1, so multiplying by the parent rect size gives a
        // position in the parent's units, e.g. x 0.5 in a rect 1080 wide gives 540.
        Vector3 vp = Game.Instance.WorldCamera.Camera.WorldToViewportPoint(point);
        RectTransform rt = Pivot.parent.GetComponent<RectTransform>();
        Pivot.anchoredPosition = new Vector2(vp.x * rt.rect.width, vp.y * rt.rect.height);

        // scale depending on distance
        Vector3 hqVp = Game.Instance.WorldCamera.Camera.WorldToViewportPoint(Vector3.zero);

        // position relative to HQ, within distance
        float depthAlpha = Mathf.Clamp01((hqVp.z - vp.z + ZOffset) / ScaleDistance);

        // not visible
        if (depthAlpha == 0) {
            Content.SetActive(false);
        } else {
            // visible
            Content.SetActive(true);

            // evaluate scale of hud by distance
            float scale = Mathf.Lerp(MinScale, MaxScale, depthAlpha);

            // increase in size when zoomed in
            float zoomScale = Mathf.Lerp(1, CloseUpScale, 1-Game.Instance.WorldCamera.DistanceAlpha);

            // update scale and alpha
            Pivot.localScale = Vector3.one * scale * zoomScale;

            if (CanvasGroup != null) {
                CanvasGroup.alpha = Mathf.Clamp01(depthAlpha);
            }
        }
    }
}

/// <summary>
/// A button placed at the target site's exchange pivot; a click trades source currency into the
/// target currency, and taps only play an effect.
/// </summary>
public class BuildingHUDExchange : BuildingHUDBase
{
	public RepeatButton Button;

    BuildingBehaviour sourceBehaviour;
    BuildingBehaviour targetBehaviour;
    BuildingSite siteTarget;

    float lastClick;
    IncrementalAmount lastAmount;
	
    /// <summary>
    /// The source and target behaviours come from the sites' children and may be null; the click
    /// and tap handlers return early in that case. Update is called right away so the button is
    /// placed before its first frame.
    /// </summary>
    public void Setup(BuildingSite siteSource, BuildingSite siteTarget)
    {
        this.siteTarget = siteTarget;
        this.sourceBehaviour = siteSource.GetComponentInChildren<BuildingBehaviour>();
		this.targetBehaviour = siteTarget.GetComponentInChildren<BuildingBehaviour>();
		Button.onClick.AddListener (ButtonClick);
		Button.FirstTap += OnTap;
		Button.RepeatTap += OnTap;

        Update();
	}

	protected override void Update()
	{
        base.Update();

		// Positioning waits until the game is ready.
		if (!Game.Instance.Ready) {
			return;
		}
        Position(siteTarget.ExchangePivot.position);
    }

	/// <summary>
	/// Trades 10% of the source balance, floored, but at least 1. Example: 57 gives 5, and 3 gives
	/// 0.3, floored to 0, raised to 1. Clicks within 0.2 seconds reuse the last amount, so rapid
	/// clicks on 100 trade 10 each time instead of 10, then 9, and so on.
	/// </summary>
	void ButtonClick()
	{
		float percentage = 0.1f; 
		
		if (sourceBehaviour == null || targetBehaviour == null) {
			return;
		}

		IncrementalCurrency sourceCurrency = sourceBehaviour.Building.GenerationCurrency(Game.Instance.Incremental);
		IncrementalCurrency targetCurrency = targetBehaviour.Building.GenerationCurrency(Game.Instance.Incremental);

		IncrementalAmount sourceAmount = Game.Instance.Incremental.GetAmount (sourceCurrency);

        if (sourceAmount.Amount == 0) {
            return;
        }

		IncrementalAmount amount = sourceAmount;
       
        // if within 0.2 seconds of last click, force to use same amount (so we avoid amounts rounded to 0)
        if (Time.time - lastClick < 0.2f) {
            amount = lastAmount;
        }
        // else, calculate percentage
        else { // 0.1f = 10%
            amount.Amount = BigNum.Max((amount.Amount * percentage).Floor(), 1);
        }

        // limit amount to source
        amount.Amount = BigNum.Min(amount.Amount, sourceAmount.Amount);

		Game.Instance.Incremental.Exchange (amount, targetCurrency);
        lastClick = Time.time;
        lastAmount = amount;
    }

    public void UpdateState() {
        IncrementalCurrency sourceCurrency = sourceBehaviour.Building.GenerationCurrency(Game.Instance.Incremental);
        IncrementalAmount sourceAmount = Game.Instance.Incremental.GetAmount(sourceCurrency);
        Button.interactable = sourceAmount.Amount > 0;
    }

    /// <summary>
    /// Visual only: when the source has currency, it moves the source HUD's exchange effects to the
    /// target HUD's exchange target and plays the tap effect. The trade itself happens in
    /// ButtonClick.
    /// </summary>
    void OnTap() {

        if (sourceBehaviour == null || targetBehaviour == null) {
            return;
        }

        BuildingHUDStats sourceHud = Gui.Views.BuildingStats.GetBuildingHud(sourceBehaviour.Building);
        BuildingHUDStats targetHud = Gui.Views.BuildingStats.GetBuildingHud(targetBehaviour.Building);

        IncrementalCurrency sourceCurrency = sourceBehaviour.Building.GenerationCurrency(Game.Instance.Incremental);

        if (Game.Instance.Incremental.GetAmount(sourceCurrency).Amount > 0) {
            UpdateExchangeTargets(sourceHud, targetHud);
            sourceHud.ExchangeTap.Play();
        }
    }
    void UpdateExchangeTargets(BuildingHUDStats source, BuildingHUDStats target) {
        for (int i = 0; i < source.ExchangeSources.Length; ++i) {
            source.ExchangeSources[i].transform.position = target.ExchangeTarget.transform.position;
        }
    }
}

/// <summary>
/// A build button for one site and building type.
/// </summary>
public class BuildingHUDNew : MonoBehaviour
{
	public TextSource BuildTitle;
	public TextSource BuildCost;
	public UnityEngine.UI.Button BuildButton;

	TMPro.TextMeshProUGUI HitBox;
	
	public BuildingSite Site;

	public BuildingType BuildingType;

	UnityEngine.UI.Image BuildButtonImage;

	/// <summary>
	/// Listeners are removed before being added, so repeated Setup calls keep a single button
	/// handler and a single OnChange subscription.
	/// </summary>
	public void Setup(BuildingSite site, BuildingType type)
	{
		this.Site = site;
		this.BuildingType = type;
		BuildButton.onClick.RemoveListener (Build);
		BuildButton.onClick.AddListener (Build);
		BuildTitle.SetString ("Title", BuildingType.DisplayName.ToUpper ());

		UpdateState ();
		Game.Instance.Incremental.OnChange -= UpdateState;
		Game.Instance.Incremental.OnChange += UpdateState;
	}

	/// <summary>
	/// Shows the upgrade price and enables the button only when it can be bought. The button image
	/// and its text get raycast targets that follow that state, so a disabled button stops
	/// receiving pointer raycasts. Both components are looked up once and cached.
	/// </summary>
	void UpdateState()
	{
		if (!Game.Instance.Ready) {
			return;
		}

		if (Site == null) {
			return;
		}
		
		IncrementalAmount price = Game.Instance.Incremental.GetPrice(BuildingType.IncrementalUpgrade);
		BuildCost.SetBigNum("Amount", price.Amount);
		BuildCost.SetString("Currency", GuiHelper.CurrencySprite(price.Currency));
	
		BuildButton.interactable = Game.Instance.Incremental.CanBuy(BuildingType.IncrementalUpgrade);

		if (BuildButtonImage == null) {
			BuildButtonImage = BuildButton.GetComponent<Image> ();
		}

		BuildButtonImage.raycastTarget = BuildButton.interactable;

		if (HitBox == null) {
			HitBox = BuildButton.GetComponentInChildren<TMPro.TextMeshProUGUI> ();
		}

		HitBox.raycastTarget = BuildButton.interactable;
	}

	/// <summary>
	/// Buys the upgrade, spawns the building by type name, rebuilds the stats HUDs so the new
	/// building gets one, and notifies achievements.
	/// </summary>
	void Build()
	{
		if (!Game.HasInstance() || !Game.Instance.Ready) {
			return;
		}

		if (Site == null) {
			return;
		}

		Game.Instance.Incremental.Buy(BuildingType.IncrementalUpgrade);
		Game.Instance.World.SpawnBuilding(BuildingType.Name);

		Gui.Views.BuildingStats.Generate();

		Achievements.AchievementManager.Instance.NotifyBuild(BuildingType);
	}

}

public class BuildingHUDPanel: Panel
{
    public BuildingHUDStats StatsTemplate;
    public BuildingHUDExchange ExchangeTemplate;
	public DinoUnlockButton DinoUnlockButton;

    System.Collections.Generic.List<BuildingHUDStats> huds = new System.Collections.Generic.List<BuildingHUDStats>();
    System.Collections.Generic.List<BuildingHUDExchange> exchanges = new System.Collections.Generic.List<BuildingHUDExchange>();
 
    /// <summary>
    /// The templates are hidden; clones are made under the templates' parent and activated one by
    /// one.
    /// </summary>
    public override void Start()
    {
        base.Start();

        StatsTemplate.gameObject.SetActive(false);
        ExchangeTemplate.gameObject.SetActive(false);
	}

    public void Generate()
    {
		// Removing before adding keeps one subscription across repeated Generate calls.
		Game.Instance.Incremental.OnChange -= UpdateState;
		Game.Instance.Incremental.OnChange += UpdateState;

        for(int i = 0; i < huds.Count; ++i) {
            UnityEngine.Object.Destroy(huds[i].gameObject);
        }
        huds.Clear();

        for (int i = 0; i < exchanges.Count; ++i)
        {
            UnityEngine.Object.Destroy(exchanges[i].gameObject);
        }
        exchanges.Clear();

        // lastSite is the previous site in array order, whether or not it has a building. Each
        // built site after the first gets an exchange from its own currency into that previous
        // site's currency.
        BuildingSite lastSite = null;
        for (int i = 0; i < Game.Instance.World.BuildingSites.Length; ++i) {
            BuildingSite site = Game.Instance.World.BuildingSites[i];

            BuildingType type = ResourceList<BuildingType, BuildingTypes>.ByName(site.BuildingType);
            Building building = Game.Instance.Incremental.GetBuildingOfType(type);
            if (building != null) {

                GameObject hud = UnityEngine.Object.Instantiate(StatsTemplate.gameObject, StatsTemplate.transform.position, StatsTemplate.transform.rotation, StatsTemplate.transform.parent);
                hud.SetActive(true);
                hud.GetComponent<BuildingHUDStats>().Setup(site, building);
                huds.Add( hud.GetComponent<BuildingHUDStats>() );

                if (lastSite != null && Game.Instance.Incremental.UseBartering) {
                    GameObject exchange = UnityEngine.Object.Instantiate(ExchangeTemplate.gameObject, ExchangeTemplate.transform.position, ExchangeTemplate.transform.rotation, ExchangeTemplate.transform.parent);
                    exchange.SetActive(true);
                    exchange.GetComponent<BuildingHUDExchange>().Setup(site, lastSite);
                    exchanges.Add(exchange.GetComponent<BuildingHUDExchange>());
                }
            }

            lastSite = site;
        }
	}

	/// <summary>
	/// A linear search that returns null when no HUD was made for the building.
	/// </summary>
	public BuildingHUDStats GetBuildingHud(Building building)
	{
		for (int i = 0; i < huds.Count; ++i)
		{
			if (huds[i].Building == building)
			{
				return huds[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Forwards each change to every stats HUD, every exchange and the dino unlock button, which
	/// must be assigned.
	/// </summary>
	void UpdateState()
	{
		for (int i = 0; i < huds.Count; ++i)
		{
			huds[i].UpdateState();
		}

		for (int i = 0; i < exchanges.Count; ++i)
		{
			exchanges[i].UpdateState();
		}

		this.DinoUnlockButton.UpdateState ();
	}
}
