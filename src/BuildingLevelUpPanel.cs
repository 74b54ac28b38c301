/*
 * Runs the level-up presentation for one building. Push records the building and site, makes the
 * world camera follow the building's own child camera, and starts two timed coroutines. After
 * TimeToChangeBuilding the building's level-iteration visuals update, and after TimeToSiteUpgrade
 * the site's upgrade plays. A background tap skips ahead by sampling the Intro, stopping both
 * coroutines and updating the building at once. Hide releases the camera, stops any pending
 * coroutine and updates the building, so it ends in its new state however the panel closes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BuildingLevelUpPanel: Panel
{
	public Button CloseButton;
	public Button BackgroundButton;

	public float TimeToChangeBuilding;
	public float TimeToSiteUpgrade;

	BuildingBehaviour buildingBehaviour;
	protected BuildingSite site;

	IEnumerator changeBuildingCoroutine;
	IEnumerator siteUpgradeCoroutine;

	public override void Start()
	{
		base.Start();
		CloseButton.onClick.AddListener(Pop);
		BackgroundButton.onClick.AddListener(() =>
		                                     {
			                                     if (IsPlaying)
			                                     {
				                                     Sample("Intro");
			                                     }
			                                     StopCoroutine(changeBuildingCoroutine);
			                                     StopCoroutine(siteUpgradeCoroutine);
			                                     if (buildingBehaviour)
				                                     buildingBehaviour.UpdateLevelIteration();
		                                     });
	}

	public virtual void Push(BuildingBehaviour buildingBehaviour, BuildingSite site)
	{
		// The base Push runs first. The fields are set before the coroutines start, because both
		// coroutines read them.
		Push();
		this.buildingBehaviour = buildingBehaviour;
		this.site = site;

		Game.Instance.WorldCamera.CustomFollow = buildingBehaviour.GetComponentInChildren<Camera>();

		// Moves the audio listener 100 units backwards in its parent's local space.
		Game.Instance.WorldCamera.AudioListener.transform.localPosition = Vector3.back * 100;

		StartCoroutine(changeBuildingCoroutine = ChangeBuildingCoroutine());
		StartCoroutine(siteUpgradeCoroutine = SiteUpgradeCoroutine());
	}

	IEnumerator ChangeBuildingCoroutine()
	{
		yield return new WaitForSeconds(TimeToChangeBuilding);
		if (buildingBehaviour)
			buildingBehaviour.UpdateLevelIteration();
	}

	IEnumerator SiteUpgradeCoroutine()
	{
		yield return new WaitForSeconds(TimeToSiteUpgrade);
		PlayTimeline();
	}

	/// <summary>
	/// Virtual, so a subclass can replace what plays when the site-upgrade delay ends.
	/// </summary>
	public virtual void PlayTimeline()
	{
		site.PlayUpgrade();
	}

	public override void Hide()
	{
		base.Hide();
		Game.Instance.WorldCamera.CustomFollow = null;
		if (changeBuildingCoroutine != null)
		{
			StopCoroutine(changeBuildingCoroutine);
			changeBuildingCoroutine = null;
		}
		if (siteUpgradeCoroutine != null)
		{
			StopCoroutine(siteUpgradeCoroutine);
			siteUpgradeCoroutine = null;
		}
		if (buildingBehaviour)
			buildingBehaviour.UpdateLevelIteration();
	}
}
