/*
 * Shows the shared tooltip with this object's text while the pointer is over it, and hides it when
 * the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
	[TextArea(2,10)]
	public string text;

	bool isOver;

	void Update()
	{
		// The hand cursor is set again every frame while the pointer stays over the object.
		if (isOver)
			CursorManager.SetHandCursor();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		TooltipView.Instance.ShowTooltip(text);
		isOver = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		TooltipView.Instance.HideTooltip();
		isOver = false;
	}

	public void OnSelect(BaseEventData data)
	{
	}

	public void OnDeselect(BaseEventData data)
	{
	}
}
