/*
 * Turns a drag into a golf shot and runs the ball's per-frame bookkeeping. While the game
 * controller grants control, Update tracks a touch that starts only when the ball is at rest and
 * off UI. It draws the aim line and crosshair from the drag, fires Shoot on release, and respawns
 * the ball below minY. Every frame it sweeps a ray along the last movement to bounce off level
 * geometry and saves the position when the ball stops. It also plays bounce sounds from velocity
 * jumps and moves the indicator, overlay camera and shadow onto the ball.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Ball : MonoBehaviour
{

    public CameraFollow cameraFollow;
    public GameObject overlayCamera;
    public Projector lineProjector;
    public Projector tipProjector;

    /// <summary>
    /// Set outside this class; a press only becomes a tracked touch while this is true.
    /// </summary>
    public bool handlingTouch;

    private bool touched;

    /// <summary>
    /// Rest state from the previous frame, compared with Sleeping() to catch the moment the ball
    /// stops.
    /// </summary>
    private bool sleeping;

    public Vector3 touchDownPositionGame;
    private Vector3 touchPositionGame;
    public Vector3 touchDownPositionOverlay;
    private Vector3 touchPositionOverlay;

    public Rigidbody body;
    public SphereCollider collider;
    public new Renderer renderer;
    public TrailRenderer trailRenderer;

    public bool falling = false;

    public static Vector3 spawnPosition = new Vector3(0, 1.0f, 0);
    public LayerMask nextLevelLayermask;
    public LayerMask levelLayermask;
    public GameController gameController;
    private bool loadingLevel = false;

    public GameObject crosshairCenter;
    public GameObject crosshairRangeIndicator;
    public GameObject crosshairCap;

    /// <summary>
    /// Previous-frame position and velocity, used by the level raycast and by bounce detection.
    /// </summary>
    private Vector3 lastPosition;
    private Vector3 lastVelocity;

    public AudioSource audioBounce;

    public AudioSource audioHole;

    public AudioSource audioHit;
    public AudioSource audioReset;

    float audioCooldown = 0.01f;

    public GameObject shotIndicator;
    public GameObject shadow;

    public ParticleSystem dustParticle;


    void Awake()
    {
        // The ball starts hidden and kinematic until Reset or Enable shows it.
        Disable();
    }


    // Use this for initialization
    void Start()
    {
        lastPosition = transform.position;
        lastVelocity = body.velocity;
    }

    float audioCooldownCounter;

    public float minTouchDiffToShoot = 3;

    public float forceScalar = 5.0f;
    public float forceMax = 50;

    private float lastShotForce = -1;

    public float minY = 0;

    int timesInWater = 0;

    // Update is called once per frame
    void Update()
    {
        if (gameController.playerControl)
        {

            if (!loadingLevel)
            {
                // A press counts only when the ball is at rest and the pointer is off UI. Without
                // handlingTouch it only resets the positions, so a new drag starts at zero length.
                if (!touched && Input.GetMouseButton(0) && Sleeping() && !IsPointerOverUIObject())
                {
                    if (handlingTouch)
                    {
                        touched = true;
                    }

                    touchPositionGame = touchDownPositionGame;
                    touchPositionOverlay = touchDownPositionOverlay;
                }
                // Releasing fires the shot; Shoot ignores drags no longer than
                // minTouchDiffToShoot.
                if (touched && !Input.GetMouseButton(0))
                {
                    touched = false;
                    handlingTouch = false;
                    Shoot();
                }
            }

            if (touched && Sleeping())
            {

                touchPositionGame = TouchController.GetTouchPositionGame();
                touchPositionOverlay = TouchController.GetTouchPositionOverlay();
                // The aim line appears only past the dead zone, with the drag beyond it as input:
                // a 7 unit drag gives 4.
                if (Vector3.Distance(touchDownPositionGame, touchPositionGame) > minTouchDiffToShoot)
                {
                    SetLineProjector(touchDownPositionGame - touchPositionGame, Vector3.Distance(touchDownPositionGame, touchPositionGame) - minTouchDiffToShoot);
                }
                else
                {
                    ShowLineProjector(false);
                }
            }
            else
            {
                ShowLineProjector(false);
            }

            if (transform.position.y < minY)
            {

                timesInWater += 1;
                // The count grows on each fall and is cleared only in BallHole, so every fall
                // after the third also advances WATER_1 and WATER_3.
                if(timesInWater >= 1)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.WATER_1, 1);
                }
                if (timesInWater >= 3)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.WATER_3, 1);
                }
                if (timesInWater >= 10)
                {
                    AchievementController.ProgressAchievement(AchievementController.AchievementEnum.WATER_10, 1);
                }

                PlayReset();
                // Calling Reset after the move sets lastPosition to the respawn point, so the next
                // raycast does not sweep from the water.
                trailRenderer.Clear();
                transform.position = gameController.GetPreviousPosition();
                Reset();
            }

            SetCrosshair(touchDownPositionOverlay - touchPositionOverlay, Vector3.Distance(touchDownPositionOverlay, touchPositionOverlay) - minTouchDiffToShoot, touched);
        }

        // In normal play the ball sweeps for collisions. A falling or kinematic ball instead hides
        // the indicator and checks whether its fall has ended.
        if (!falling && !body.isKinematic)
        {
            if (renderer.enabled)
            {
                shotIndicator.SetActive(Sleeping());
            }

            var moveVector = transform.position - lastPosition;

            RaycastHit hit;
            // Casting from last frame's position along this frame's movement catches level
            // surfaces the ball passed through. On a hit the ball bounces back at half speed and
            // is placed 0.25 units off the surface.
            if (Physics.Raycast(lastPosition, moveVector, out hit, moveVector.magnitude, levelLayermask))
            {
                Vector3 direction = Vector3.Reflect(body.velocity, hit.normal);
                body.velocity = direction*0.5f;
                transform.position = hit.point + hit.normal.normalized*0.25f;
            }

            lastPosition = transform.position;
        }
        else
        {
            if (shotIndicator.activeInHierarchy)
            {
                shotIndicator.SetActive(false);
            }

            CheckEndFall();
        }

        // Only the moving-to-resting edge saves the game and advances the tutorial, once per stop.
        if (sleeping && !Sleeping())
        {
            sleeping = Sleeping();
        }
        else if (!sleeping && Sleeping())
        {
            sleeping = Sleeping();
            if (gameController.playerControl)
            {
                gameController.SaveGame(transform.position);
                TutorialController.ShowNextMessage();
            }
        }

        if (audioCooldownCounter > 0)
        {
            audioCooldownCounter -= Time.deltaTime;
            if (audioCooldownCounter < 0)
            {
                audioCooldownCounter = 0;
            }
        }

        // A sudden velocity change is treated as an impact: a jump of 9 gives volume (9 - 3) / 30
        // = 0.2, played at loudness 0.4 and pitch 0.92.
        var velocityDifference = (body.velocity - lastVelocity).magnitude;

        var bounceThreshold = 3;
        if (velocityDifference > bounceThreshold && !audioHit.isPlaying)
        {
            PlayBounce((velocityDifference - bounceThreshold) / 30);
        }

        lastVelocity = body.velocity;

        shotIndicator.transform.position = transform.position;

        overlayCamera.transform.position = transform.position;
        shadow.transform.position = transform.position;

    }


    public Vector3 fallStart = new Vector3();

    /// <summary>
    /// Drops the ball straight into the hole. Horizontal speed is removed and the collider turned
    /// off so it falls through. Update then calls CheckEndFall until the ball is 0.75 below
    /// fallStart.
    /// </summary>
    public void StartFall()
    {
        Vector3 velocity = body.velocity;
        velocity.x = 0;
        velocity.z = 0;
        body.velocity = velocity;

        falling = true;
        fallStart = transform.position;
        collider.enabled = false;
    }

    public void CheckEndFall()
    {
        if (transform.position.y < fallStart.y - 0.75f)
        {
            Disable();
        }
    }

    /// <summary>
    /// Makes the ball playable again and restarts frame tracking, so the raycast and bounce check
    /// ignore the jump in position or velocity.
    /// </summary>
    public void Reset()
    {
        falling = false;
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        loadingLevel = false;

        lastPosition = transform.position;
        lastVelocity = Vector3.zero;

        Enable();
    }

    public void Disable()
    {
        body.velocity = Vector3.zero;
        body.isKinematic = true;
        collider.enabled = false;
        renderer.enabled = false;
        trailRenderer.enabled = false;
        shadow.SetActive(false);
        shotIndicator.SetActive(false);
    }

    public void Enable()
    {
        body.isKinematic = false;
        collider.enabled = true;
        renderer.enabled = true;
        trailRenderer.enabled = true;
        shadow.SetActive(true);
    }

    public void Shoot()
    {
        if (Vector3.Distance(touchDownPositionGame, touchPositionGame) > minTouchDiffToShoot)
        {
            gameController.Stroke(transform.position);

            // The ball travels from the current touch toward the touch-down point, opposite to the
            // drag.
            Vector3 direction = (touchDownPositionGame - touchPositionGame);

            // Force grows 5 per unit of drag past the dead zone and is capped at 50. A 7 unit drag
            // gives 20; a 15 unit drag gives 60, which is capped and counts toward FULL_STRENGTH.
            float velocity = Vector3.Distance(touchDownPositionGame, touchPositionGame) - minTouchDiffToShoot;
            float force = velocity * forceScalar;
            if (force > forceMax)
            {
                force = forceMax;
                AchievementController.ProgressAchievement(AchievementController.AchievementEnum.FULL_STRENGTH, 1);
            }

            lastShotForce = force;
            body.AddForce(direction.normalized * (force));
            PlayHit(force / forceMax);

            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.SHOTS_100, 1);
            AchievementController.ProgressAchievement(AchievementController.AchievementEnum.SHOTS_1000, 1);
        }

        touched = false;
        handlingTouch = false;
    }

    public void Release()
    {
        touched = false;
        handlingTouch = false;
    }

    /// <summary>
    /// This is only called once the drag passes the dead zone, so force is positive and the aspect
    /// division below stays defined.
    /// </summary>
    public void SetLineProjector(Vector3 direction, float velocityInput)
    {
        float force = velocityInput * forceScalar;
        if (force > forceMax)
        {
            force = forceMax;
        }

        // Scales force to world units: force 20 gives 1.0, and the cap of 50 gives 2.5.
        force = force * 0.05f;

        Vector3 offset = direction.normalized * force;
        Vector3 position = transform.position + offset;
        position.y += 0.5f;

        lineProjector.orthographicSize = force;
        // Dividing by the size keeps the projected width constant as the line grows.
        lineProjector.aspectRatio = 0.23f / lineProjector.orthographicSize;

        lineProjector.transform.parent.position = position;

        lineProjector.transform.parent.rotation = Quaternion.Euler(0, Angle(touchDownPositionGame, touchPositionGame), 0);
        // The tip sits just short of the far end, at 99 percent of the length.
        tipProjector.transform.localPosition = new Vector3(0, 0, force - 0.01f * force);

        ShowLineProjector(true);
    }

    public void ShowLineProjector(bool show)
    {
        if (show)
        {
            if (!lineProjector.gameObject.activeInHierarchy)
            {
                lineProjector.gameObject.SetActive(true);
            }
            if (!tipProjector.gameObject.activeInHierarchy)
            {
                tipProjector.gameObject.SetActive(true);
            }
        }
        else
        {
            if (lineProjector.gameObject.activeInHierarchy)
            {
                lineProjector.gameObject.SetActive(false);
            }
            if (tipProjector.gameObject.activeInHierarchy)
            {
                tipProjector.gameObject.SetActive(false);
            }
        }
    }

    public void SetCrosshair(Vector3 direction, float velocityInput, bool display)
    {

        float force = velocityInput * forceScalar;
        if (force > forceMax)
        {
            force = forceMax;
        }

        // size is the capped drag beyond the dead zone, at most 50 / 5 = 10, so the offset below
        // is limited to 13 units from the touch-down point.
        float size = force / forceScalar;

        Vector3 offset = touchPositionOverlay - touchDownPositionOverlay;

        if (offset.magnitude > size + minTouchDiffToShoot)
        {
            offset = offset.normalized * (size + minTouchDiffToShoot);
        }

        crosshairCenter.transform.position = touchDownPositionOverlay;

        // The centre ring is the dead zone's diameter plus 0.2, which is 6.2 with the default of
        // 3.
        float center = minTouchDiffToShoot * 2 + 0.2f;
        crosshairCenter.transform.localScale = new Vector3(center, center, center);

        // Centres the range bar between the dead-zone edge and the clamped tip. For a 13 unit
        // offset it sits at 6.5 + 1.5 = 8, and the scale below stretches it to 13 - 3 = 10.
        Vector3 positionOffset = (offset / 2 + (offset / 2).normalized * minTouchDiffToShoot / 2);

        crosshairRangeIndicator.transform.parent.position = touchDownPositionOverlay + positionOffset;
        crosshairRangeIndicator.transform.parent.rotation = Quaternion.Euler(0, Angle(touchDownPositionOverlay, touchPositionOverlay), 0);

        float indicatorScale = offset.magnitude - minTouchDiffToShoot;

        crosshairRangeIndicator.transform.localScale = new Vector3(crosshairRangeIndicator.transform.localScale.x, indicatorScale, crosshairRangeIndicator.transform.localScale.z);

        crosshairCap.transform.parent.position = touchDownPositionOverlay + offset;
        crosshairCap.transform.parent.rotation = Quaternion.Euler(0, Angle(touchDownPositionOverlay, touchPositionOverlay), 0);

        crosshairCenter.SetActive(display);
        crosshairRangeIndicator.SetActive(display && Vector3.Distance(touchPositionOverlay, touchDownPositionOverlay) > minTouchDiffToShoot);
        crosshairCap.SetActive(crosshairRangeIndicator.activeInHierarchy);

        // Strength is a percentage of the cap, so 20 of 50 gives 40. Drags inside the dead zone
        // yield negative force and show as 0.
        int strength = Mathf.RoundToInt(100 * force / forceMax);
        if (strength < 0)
        {
            strength = 0;
        }
        UIController.SetStrength(display, strength);

    }

    /// <summary>
    /// Converts the direction from p1 to p2 in the XZ plane into a Y rotation in degrees. A point
    /// along +X gives -90; one along +Z gives -180.
    /// </summary>
    public float Angle(Vector3 p1, Vector3 p2)
    {
        return -Mathf.Atan2(p2.z - p1.z, p2.x - p1.x) * 180 / Mathf.PI - 90;
    }

    public bool Sleeping()
    {
        // This is exact equality, so any residual motion counts as moving.
        return body.velocity == Vector3.zero && body.angularVelocity == Vector3.zero;
    }

    void OnTriggerEnter(Collider other)
    {

        if ((nextLevelLayermask.value & 1 << other.gameObject.layer) == 1 << other.gameObject.layer)
        {
            BallHole();
        }
    }

    public void BallHole()
    {
        // loadingLevel stays true until Reset, so repeated trigger entries count the hole once and
        // block new touches.
        if (!loadingLevel)
        {
            //BALL IN HOLE
            if (lastShotForce == forceMax)
            {
                AchievementController.ProgressAchievement(AchievementController.AchievementEnum.FULL_STRENGTH_HOLE, 1);
            }
            else if (lastShotForce < 1.5f)
            {
                AchievementController.ProgressAchievement(AchievementController.AchievementEnum.ONE_STRENGTH_HOLE, 1);
            }

            timesInWater = 0;

            StartFall();
            loadingLevel = true;
            gameController.BallHole();
            if(!AchievementController.AchievementsQueued())
            {
                PlayHole();
            }
        }
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // Any UI hit under the pointer blocks a new touch from starting.
        return results.Count > 0;
    }

    void PlayBounce(float volume)
    {
        // The short cooldown set by PlayHit keeps the shot's own velocity jump from playing a
        // bounce.
        if (audioCooldownCounter <= 0)
        {
            audioBounce.volume = volume * 2;
            audioBounce.pitch = 0.9f + (volume / 10.0f);
            audioBounce.Play();
        }
    }

    void PlayHit(float volume)
    {
        audioHit.volume = volume * 1.5f;
        audioHit.Play();
        audioCooldownCounter = audioCooldown;
    }

    void PlayHole()
    {
        audioHole.pitch = UnityEngine.Random.Range(0.75f, 1f);
        audioHole.Play();
    }

    void PlayReset()
    {
        audioReset.Play();
    }
}
