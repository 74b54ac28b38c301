/*
 * A panel whose only behaviour is a close button that pops it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Incremental;
using I2.Loc;

public class BuildChooseSitePanel : Panel
{
	public Button Close;
	
	public override void Start()
	{
		base.Start();
		
		Close.onClick.AddListener(Pop);
	}
}
