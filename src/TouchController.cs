/*
 * The game's touch input. In the game a press starts the ball's drag, and two fingers pinch to
 * zoom and twist to turn the camera. In level select a horizontal swipe turns to the next course.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The static touch-position helpers read through it, so they need an awakened
    /// TouchController in the scene.
    /// </summary>
    public static TouchController instance;

    public Ball ball;
    public CameraFollow cameraFollow;
    public Camera gameCamera;
    public Camera overlayCamera;
    public float swipeThreshold = 100;
    public float pinchScale = 0.05f;

    /// <summary>
    /// True from the first frame with two or more touches until a frame with fewer, so the pinch
    /// baseline is taken only once per gesture.
    /// </summary>
    private bool pinching;
    /// <summary>
    /// Set when a pinch ends and cleared only once no finger remains, so a finger still down after
    /// a pinch is not taken as a new press on the ball.
    /// </summary>
    private bool gestureEnding;
    private float startDistance;
    private float previousAngle;
    private bool swiping;
    private float swipeStartX;

    void Awake()
    {
        instance = this;
    }

    public static Vector3 GetTouchPositionGame()
    {
        return instance.PointOnBallPlane(instance.gameCamera);
    }

    public static Vector3 GetTouchPositionOverlay()
    {
        return instance.PointOnBallPlane(instance.overlayCamera);
    }

    /// <summary>
    /// Finds where the camera ray through the pointer meets the horizontal plane at the ball's
    /// height. With the ray origin at y 10, the ball at y 0 and direction.y -0.5, distance is 20.
    /// </summary>
    private Vector3 PointOnBallPlane(Camera camera)
    {
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
        float distance = (ball.transform.position.y - ray.origin.y) / ray.direction.y;
        return ray.origin + ray.direction * distance;
    }

    void Update()
    {
        if (ball != null)
        {
            UpdateGame();
        }
        else if (LevelSelectController.instance != null)
        {
            UpdateSwipe();
        }
    }

    private void UpdateGame()
    {
        if (Input.touchCount >= 2)
        {
            // Releasing the ball first stops a one-finger drag from going on once a second finger
            // lands.
            ball.Release();
            Vector2 a = Input.GetTouch(0).position;
            Vector2 b = Input.GetTouch(1).position;
            float distance = Vector2.Distance(a, b);
            float angle = Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg;
            if (!pinching)
            {
                pinching = true;
                startDistance = distance;
                previousAngle = angle;
            }
            // Measured from the starting spacing, not from the last frame: fingers 100 px further
            // apart with pinchScale 0.05 give -5.
            cameraFollow.SetZoomDelta(-(distance - startDistance) * pinchScale);
            // DeltaAngle takes the short way across ±180, so a twist from 179 to -179 degrees
            // turns by 2, not -358.
            cameraFollow.Rotate(Mathf.DeltaAngle(previousAngle, angle));
            previousAngle = angle;
            return;
        }

        if (pinching)
        {
            pinching = false;
            gestureEnding = true;
            cameraFollow.FinalizeZoom();
        }
        if (gestureEnding && Input.touchCount == 0)
        {
            gestureEnding = false;
        }

        if (!gestureEnding && Input.GetMouseButtonDown(0))
        {
            ball.touchDownPositionGame = GetTouchPositionGame();
            ball.touchDownPositionOverlay = GetTouchPositionOverlay();
            ball.handlingTouch = true;
        }
    }

    private void UpdateSwipe()
    {
        if (Input.GetMouseButtonDown(0))
        {
            swiping = true;
            swipeStartX = Input.mousePosition.x;
        }
        else if (swiping && Input.GetMouseButtonUp(0))
        {
            swiping = false;
            float x = Input.mousePosition.x;
            if (Mathf.Abs(x - swipeStartX) > swipeThreshold)
            {
                // A swipe counts only if its travel is strictly beyond swipeThreshold. The
                // argument is true when the finger moved left.
                LevelSelectController.instance.Rotate(x < swipeStartX);
            }
        }
    }
}
