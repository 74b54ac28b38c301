/*
 * The level-up panel reused for a new building: after the base setup it sets the building type's
 * localized name and description, and it plays the site's create animation as its timeline.
 */
using UnityEngine;
using UnityEngine.UI;
using Incremental;

public class BuildingCreatePanel : BuildingLevelUpPanel
{
	public TextSource Name;
	public TextSource Description;

	public override void Push(BuildingBehaviour buildingBehaviour, BuildingSite site) {
		base.Push(buildingBehaviour, site);

		Name.SetLocalizedKey (buildingBehaviour.Building.BuildingType.DisplayNameKey);
		Description.SetLocalizedKey (buildingBehaviour.Building.BuildingType.DescriptionKey);
	}

	public override void PlayTimeline()
	{
		site.PlayCreate();
	}

}
