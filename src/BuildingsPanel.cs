/*
 * Starts a coroutine on the Gui instance that only waits until the game is Ready.
 */
using System.Collections;

public class BuildingsPanel: Panel
{
	public override void Start()
	{
		base.Start();
		Gui.Instance.StartCoroutine(Init());
	}

	IEnumerator Init()
	{
		while (!Game.Instance.Ready)
		{
			yield return null;
		}
	}
}
