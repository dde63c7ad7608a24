// The "spin" scene: the endless-course showcase, with a camera turning around the GameMaster
// object that InfiniteSpinController moves to each course's centre.
using System.Collections.Generic;
using UnityEngine;

public static class SpinScene
{
    public static void Build()
    {
        var (water, reflections, gradient) = GameScene.Backgrounds();
        Common.Managers(GameMaster.Scene.HOME, GameMaster.Mode.INFINITE, water.GetComponent<LowPolyWater>());

        InfiniteSpinController spin = Make.Add<InfiniteSpinController>("InfiniteSpinController");
        spin.levelBuilder = Prefabs.LevelBuilder();
        spin.background_water = water;
        spin.background_reflections = reflections;
        spin.background_gradient = gradient;

        CameraFollow follow = Make.Add<CameraFollow>("CameraRig");
        follow.parent = Object.FindObjectOfType<GameMaster>().gameObject;
        follow.rotationReference = Make.Obj("CameraRotationReference");
        follow.spin = true;
        follow.cameras = new List<Camera> { GameScene.Camera("Main Camera", follow.transform) };
        follow.cameras[0].gameObject.tag = "MainCamera";
    }
}
