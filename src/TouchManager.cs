/*
 * Each frame mirrors the left and right Touch controllers onto two flat hand sprites, choosing the
 * tracked, occluded or idle sprite, and lets the face buttons add and remove marker objects under
 * trackingAnchor. Markers live in a queue, so removal always takes the oldest one first.
 */
using System.Collections.Generic;
using UnityEngine;

public class TouchManager : MonoBehaviour
{
    public SpriteRenderer leftHand;
    public SpriteRenderer rightHand;
    public Sprite tracked;
    public Sprite idle;
    public Sprite occluded;
    public Transform trackingAnchor;
    public Transform markerPrefab;
    /// <summary>
    /// AddMarker fills this queue and RemoveMarker empties it from the front.
    /// </summary>
    Queue<Transform> markers;

    void Start()
    {
        markers = new Queue<Transform>();
    }

    void Update()
    {
        // Without headset position tracking, both hands show idle and no markers can be added, but
        // marker removal below still works.
        if (OVRPlugin.positionTracked)
        {
            if (OVRInput.GetControllerPositionTracked(OVRInput.Controller.LTouch))
            {
                // The sprite is assigned only when it changes.
                if (leftHand.sprite != tracked)
                    leftHand.sprite = tracked;

                Vector3 localPosition = OVRInput.GetLocalControllerPosition(OVRInput.Controller.LTouch);
                // Keeping the sprite's own height means only x and z follow the controller; for
                // example, controller (0.3, 1.2, -0.5) with hand y 0 gives (0.3, 0, -0.5).
                localPosition.y = leftHand.transform.localPosition.y;
                leftHand.transform.localPosition = localPosition;

                // The marker gets this flattened position, in trackingAnchor's local space.
                if (OVRInput.GetDown(OVRInput.Button.Three, OVRInput.Controller.Active))
                    AddMarker(localPosition);
            }
            else
            {
                if (leftHand.sprite != occluded)
                    leftHand.sprite = occluded;
            }

            if (OVRInput.GetControllerPositionTracked(OVRInput.Controller.RTouch))
            {
                if (rightHand.sprite != tracked)
                    rightHand.sprite = tracked;

                Vector3 localPosition = OVRInput.GetLocalControllerPosition(OVRInput.Controller.RTouch);
                localPosition.y = rightHand.transform.localPosition.y;
                rightHand.transform.localPosition = localPosition;

                if (OVRInput.GetDown(OVRInput.Button.One, OVRInput.Controller.Active))
                    AddMarker(localPosition);
            }
            else
            {
                if (rightHand.sprite != occluded)
                    rightHand.sprite = occluded;
            }
        }
        else
        {
            if (leftHand.sprite != idle)
                leftHand.sprite = idle;

            if (rightHand.sprite != idle)
                rightHand.sprite = idle;
        }

        // Either button removes one marker per press, and nothing happens when none exist.
        if (OVRInput.GetDown(OVRInput.Button.Two, OVRInput.Controller.Active) || OVRInput.GetDown(OVRInput.Button.Four, OVRInput.Controller.Active))
            RemoveMarker();
    }

    void AddMarker(Vector3 position)
    {
        Transform marker = Instantiate(markerPrefab, trackingAnchor);
        marker.localPosition = position;
        markers.Enqueue(marker);
    }

    void RemoveMarker()
    {
        if (markers.Count > 0)
            Destroy(markers.Dequeue().gameObject);
    }
}
