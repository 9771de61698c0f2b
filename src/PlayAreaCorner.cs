/*
 * Drives one play-area corner handle: it swaps all child renderers between normal and hovered
 * materials, but only while PlayAreaManager reports no drag (draggingIndex -1), and passes press,
 * drag and release events to the manager with this corner's index.
 */
using UnityEngine;

public class PlayAreaCorner : MonoBehaviour
{
    public int index;
    public Material normalMaterial;
    public Material hoveredMaterial;

    /// <summary>
    /// Cached once in Awake; OnMouseOver reads renderers[0], so at least one child Renderer is
    /// required.
    /// </summary>
    Renderer[] renderers;

    void Awake()
    {
        renderers = GetComponentsInChildren<Renderer>();
    }

    void OnMouseEnter()
    {
        // If no corner is currently being dragged...
        if (PlayAreaManager.Instance.draggingIndex == -1)
        {
            foreach (Renderer r in renderers)
            {
                r.sharedMaterial = hoveredMaterial;
            }
        }
    }

    /// <summary>
    /// Restores the hover look when a drag ends with the cursor still over this corner, because
    /// OnMouseEnter does not fire again.
    /// </summary>
    void OnMouseOver()
    {
        // If no corner is currently being dragged, and this corner is not currently hovered...
        if (PlayAreaManager.Instance.draggingIndex == -1 &&
            renderers[0].sharedMaterial != hoveredMaterial)
        {
            foreach (Renderer r in renderers)
            {
                r.sharedMaterial = hoveredMaterial;
            }
        }
    }

    void OnMouseExit()
    {
        // If no corner is currently being dragged...
        if (PlayAreaManager.Instance.draggingIndex == -1)
        {
            foreach (Renderer r in renderers)
            {
                r.sharedMaterial = normalMaterial;
            }
        }
    }

    void OnMouseDown()
    {
        PlayAreaManager.Instance.OnCornerDown(index);
    }

    void OnMouseDrag()
    {
        PlayAreaManager.Instance.OnCornerDrag(index);
    }

    /// <summary>
    /// The reset happens whether or not the manager recorded a drag.
    /// </summary>
    void OnMouseUp()
    {
        foreach (Renderer r in renderers)
        {
            r.sharedMaterial = normalMaterial;
        }

        PlayAreaManager.Instance.OnCornerUp(index);
    }
}
