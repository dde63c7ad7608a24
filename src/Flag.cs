/*
 * Raises the flag three units while the ball is within three units of its rest position and lowers
 * it otherwise, easing toward the target each frame. When the ball leaves after the flag was up,
 * it either shows the tutorial mulligan message or advances the OVERSHOOT achievement if a
 * mulligan is available.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
    private Ball ball;
    private Vector3 initialPosition;
    private GameController gameController;
    private bool up;

	// Use this for initialization
	void Start ()
    {
        // Stored relative to COURSE_SPAWN, and both the ball distance check and the lerp targets
        // use this value.
        initialPosition = transform.position - GameController.COURSE_SPAWN;
        ball = (Ball)FindObjectOfType(typeof(Ball));
        gameController = (GameController)FindObjectOfType(typeof(GameController));
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(gameController != null && gameController.playerControl)
        {
            // Scales the lerp factor by frame time, so at 60 fps it is 0.1 per frame and at 30 fps
            // it is 0.2.
            float loopTime = Time.deltaTime * 60;
            if(Vector3.Distance(ball.transform.position, initialPosition) < 3)
            {
                // Moves a tenth of the remaining gap toward three units above the rest position
                // each 60 fps frame, approaching the target without overshooting.
                transform.position = Vector3.Lerp(transform.position, initialPosition + new Vector3(0, 3, 0), 0.1f * loopTime);

                if(!up)
                {
                    up = true;
                }
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, initialPosition, 0.1f * loopTime);

                // Only the transition from raised to lowered triggers this, so the message or
                // achievement fires once per departure rather than every frame.
                if(up)
                {
                    up = false;
                    if(TutorialController.ShouldShowMulliganMessage())
                    {
                        TutorialController.ShowMulliganMessage();
                    }
                    else if(GameMaster.CurrentGame().mulliganAvailable)
                    {
                        AchievementController.ProgressAchievement(AchievementController.AchievementEnum.OVERSHOOT, 1);
                    }
                    

                }
            }
            
            
        }
    }
}
