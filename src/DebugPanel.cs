/*
 * Debug view that maps which screen pixels hit which Button. ShowButtonBoxes raycasts every point
 * of a width by height grid through the canvas GraphicRaycaster. It paints one colour per button
 * into a fresh texture and leaves other pixels transparent. The previous sprite and texture are
 * destroyed on each call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebugPanel: Panel
{
	public Image DebugImage;
	public GraphicRaycaster Raycaster;
	public EventSystem EventSystem;
	private Sprite sprite;
	private Texture2D texture;

	public int width = 400;

	public int height = 700;

	public void ShowButtonBoxes()
	{
		Raycaster = Gui.Instance.Canvas.GetComponent<GraphicRaycaster>();
		EventSystem = Gui.Instance.GetComponentInChildren<EventSystem>();

		Destroy(sprite);
		Destroy(texture);
		texture = new Texture2D(width, height);
		sprite = Sprite.Create(texture, new Rect(0,0,texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
		DebugImage.sprite = sprite;

		var results = new List<RaycastResult>();
		var pointerData = new PointerEventData(EventSystem);
		Color[] colors = {
			Color.red,
			Color.blue,
			Color.green,
			Color.cyan,
			Color.magenta,
			Color.yellow
		};
		var colorIndex = 0;
		var colorCache = new Dictionary<Button, Color>();

		// With the default 400 by 700 grid this is 280,000 raycasts per call.
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				pointerData.position = new Vector2(x, y);
				results.Clear();
				Raycaster.Raycast(pointerData, results);
				texture.SetPixel(x, y, new Color(0,0,0,0));
				if (results.Count > 0)
				{
					// Only the topmost hit counts, and GetComponentInParent credits a child
					// graphic to its Button.
					var button = results[0].gameObject.GetComponentInParent<Button>();
					if (button != null)
					{
						var color = colors[colorIndex];
						// TryGetValue overwrites color. A new button first advances the index, so
						// the first button gets blue and colours repeat after six buttons. Each
						// new button is logged with its colour.
						if (!colorCache.TryGetValue(button, out color))
						{
							
							colorIndex = (colorIndex + 1) % colors.Length;
							color = colors[colorIndex];
							colorCache[button] = color;
							Debug.Log(button + " " + color, button);
						}
						texture.SetPixel(x, y, color);
					}
				}
			}
		}
		texture.Apply();
	}
}
