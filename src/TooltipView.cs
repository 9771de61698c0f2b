/*
 * A single tooltip panel, found lazily through Instance, that follows the mouse at a fixed offset
 * while active and starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipView : MonoBehaviour
{
	public Text tooltipText;
	public Vector3 offset;

	static TooltipView instance;
	public static TooltipView Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<TooltipView>();

			return instance;
		}
	}

	public bool IsActive => gameObject.activeSelf;

	void Awake()
	{
		instance = this;
		HideTooltip();
	}

	void Update()
	{
		if (gameObject.activeInHierarchy)
			transform.position = Input.mousePosition + offset;
	}

	public void ShowTooltip(string text)
	{
		if (tooltipText.text != text)
			tooltipText.text = text;

		transform.position = Input.mousePosition + offset;
		// Turning the object off and on again makes Unity rerun its disable and enable callbacks,
		// even when the tooltip was already showing.
		gameObject.SetActive(true);
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	public void HideTooltip()
	{
		gameObject.SetActive(false);
	}
}
