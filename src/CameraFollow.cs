/*
 * Keeps a camera rig on a target and drives its rotation and the orthographic size of several
 * cameras. LateUpdate copies the parent's position. FixedUpdate eases the rig toward
 * rotationReference and each camera's size toward a zoom value, with separate behaviour for spin,
 * hole end and game end. Pinch input arrives through SetZoomDelta and is committed by
 * FinalizeZoom. Reset must be called after HoleEnd to resume normal zoom.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{

    public GameController gameController;
    public List<Camera> cameras;
    public GameObject rotationReference;
    public GameObject parent;

    public float rotateSpeed = 0.1f;
    public float zoomSpeed = 0.02f;
    public float minZoom = 14;
    public float defaultZoom = 18;
    public float maxZoom = 30;
    public float pulseOvershoot = 4;

    private bool holeEnd = false;

    public float zoom;
    private float previousZoom = 0;
    private float zoomDelta = 0;
    public bool spin = false;

    public AudioSource audioZoomIn;
    public AudioSource audioZoomOut;
    public AudioSource audioRotate;

    // Use this for initialization
    void Start()
    {
        // Cameras begin at maxZoom, and zoom stays there until ResetZoom sets the default.
        zoom = maxZoom;
        previousZoom = maxZoom;
        foreach (Camera camera in cameras)
        {
            camera.orthographicSize = maxZoom;
        }
    }

    void LateUpdate()
    {
        transform.position = parent.transform.position;
    }

    // Update is called once per frame
    void FixedUpdate()
    {

        if (spin)
        {
            rotationReference.transform.Rotate(0, 0.1f, 0);
            transform.rotation = Quaternion.Lerp(transform.rotation, rotationReference.transform.rotation, rotateSpeed);
            foreach (Camera camera in cameras)
            {
                // Each fixed step moves the size a small fraction of the way to 25: with zoomSpeed
                // 0.02, that is 0.2 percent.
                camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, 25, zoomSpeed / 10);
            }
        }
        else
        {


            if (!holeEnd)
            {
                // The live zoom is the committed value plus the pending pinch delta, clamped to
                // minZoom and maxZoom: 18 + 15 = 33 is clamped to 30.
                zoom = previousZoom + zoomDelta;
                if (zoom > maxZoom)
                {
                    zoom = maxZoom;
                }
                if (zoom < minZoom)
                {
                    zoom = minZoom;
                }
            }

            // holeEnd takes priority over gameEnd. Its zoom comes from the HoleEnd tween and is
            // applied directly without easing, and rotation snaps to the reference.
            if (holeEnd)
            {
                transform.rotation = rotationReference.transform.rotation;
                foreach (Camera camera in cameras)
                {
                    camera.orthographicSize = zoom;
                }
            }
            else if (gameEnd)
            {
                rotationReference.transform.Rotate(0, 0.1f, 0);
                transform.rotation = Quaternion.Lerp(transform.rotation, rotationReference.transform.rotation, rotateSpeed);
                foreach (Camera camera in cameras)
                {
                    camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, maxZoom, zoomSpeed / 10);
                }
            }
            else
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, rotationReference.transform.rotation, rotateSpeed);
                foreach (Camera camera in cameras)
                {
                    // Eases 2 percent of the gap per step: going from 30 toward 18, the first step
                    // gives 29.76.
                    camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, zoom, zoomSpeed);
                }
            }
        }
    }

    public void ToggleSpin()
    {
        spin = !spin;
    }

    public bool gameEnd;

    public void GameEnd()
    {
        gameEnd = true;
        ResetZoom();
    }

    public void HoleEnd()
    {
        holeEnd = true;
        float endZoom = zoom + 3;
        // The tween widens the view by 3 over one second, while holeEnd stops FixedUpdate from
        // recomputing zoom.
        DOTween.To(() => zoom, x => zoom = x, endZoom, 1.0f).SetEase(Ease.OutQuad);
    }

    public void EndPulse()
    {

    }

    public void Rotate(float angle)
    {
        rotationReference.transform.Rotate(0, angle, 0);
    }

    public void SetZoomDelta(float dz)
    {
        zoomDelta = dz;
    }

    public void FinalizeZoom()
    {
        // Commits the pinch: 18 with a delta of -6 gives 12, which is clamped up to 14.
        previousZoom = previousZoom + zoomDelta;
        zoomDelta = 0;

        if (previousZoom > maxZoom)
        {
            previousZoom = maxZoom;
        }
        if (previousZoom < minZoom)
        {
            previousZoom = minZoom;
        }
    }

    public void ResetZoom()
    {
        previousZoom = defaultZoom;
        zoom = defaultZoom;
        zoomDelta = 0;
    }

    public void Reset()
    {
        ResetZoom();
        holeEnd = false;
    }

    public void ResetRotationImmediate()
    {
        rotationReference.transform.rotation = Quaternion.identity;
        transform.rotation = rotationReference.transform.rotation;
    }
}
