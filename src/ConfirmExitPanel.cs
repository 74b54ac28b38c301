/*
 * Asks to confirm exiting: Yes quits the application, No hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmExitPanel: Panel
{
	public Button YesButton;
	public Button NoButton;

	public override void Start()
	{
		base.Start();
		YesButton.onClick.AddListener(Application.Quit);
		NoButton.onClick.AddListener(Hide);
	}
}
