/*
 * Applies one of three color palettes to shared scene materials, two lights and a water object's
 * wave scale, and can also make renderer-owned copies of materials so objects keep a theme. The
 * static entry points go through the `instance` captured in Awake. SetColor chooses between
 * instant assignment and the tweened infinite-mode variant based on GameMaster's mode.
 * SetColorFade and FadeLight only animate the water and lights, using DOTween with durations from
 * LevelSelectController.rotateTime or one second. Theme 1 and 2 choose their own palettes and
 * every other value falls through to the course 3 palette.
 */
using UnityEngine;
using DG.Tweening;


public class ColorController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; every static method dereferences it, so one ColorController must have
    /// awakened before any of them is called.
    /// </summary>
    public static ColorController instance;

    public LowPolyWater lowPolyWater;
    public Light light1;
    public Light light2;
    /// <summary>
    /// These are shared material assets, so setting a color here changes every renderer that uses
    /// the material, not one object.
    /// </summary>
    public Material tee;
    public Material water;
    public Material waterGradient;
    /// <summary>
    /// Only the default (course 3) branch of SetColorInternal can switch this on; every other
    /// branch and the infinite path switch it off when it is assigned.
    /// </summary>
    public GameObject snow;
    public Material green;
    public Material red;
    public Material brown;
    public Material fall_leafs;
    public Material green_leafs;
    public Material leafs;
    public Material light_wood;
    public Material wood;
    public Material stone;

    // Course 1 Colors
    [Header("Course 1 Colors")]
    public Color course1_light;
    public Color course1_light2;
    public Color course1_tee;
    public Color course1_water;
    public Color course1_waterTop;
    /// <summary>
    /// Copied into lowPolyWater.waveScale when this palette is applied.
    /// </summary>
    public float course1_waveScale;
    public Color course1_green;
    public Color course1_red;
    public Color course1_brown;
    public Color course1_fall_leafs;
    public Color course1_green_leafs;
    public Color course1_leafs;
    public Color course1_light_wood;
    public Color course1_wood;
    public Color course1_stone;

    // Course 2 Colors
    [Header("Course 2 Colors")]
    public Color course2_light;
    public Color course2_light2;
    public Color course2_tee;
    public Color course2_water;
    public Color course2_waterTop;
    public float course2_waveScale;
    public Color course2_green;
    public Color course2_red;
    public Color course2_brown;
    public Color course2_fall_leafs;
    public Color course2_green_leafs;
    public Color course2_leafs;
    public Color course2_light_wood;
    public Color course2_wood;
    public Color course2_stone;

    // Course 3 Colors
    [Header("Course 3 Colors")]
    public Color course3_light;
    public Color course3_light2;
    public Color course3_tee;
    public Color course3_water;
    public Color course3_waterTop;
    public float course3_waveScale;
    public Color course3_green;
    public Color course3_red;
    public Color course3_brown;
    public Color course3_fall_leafs;
    public Color course3_green_leafs;
    public Color course3_leafs;
    public Color course3_light_wood;
    public Color course3_wood;
    public Color course3_stone;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// In INFINITE mode the lights and water tween toward the new palette; in other modes every
    /// value is set in the same frame.
    /// </summary>
    public static void SetColor(int theme)
    {
        if (GameMaster.GetMode() == GameMaster.Mode.INFINITE)
        {
            instance.SetColorInternalInfinite(theme);
        }
        else
        {
            instance.SetColorInternal(theme);
        }
        
    }

    public static void SetColorFade(int theme)
    {
        instance.SetColorInternalFade(theme);
    }


    public void SetColorInternalInfinite(int theme)
    {
        // For example, theme 0, 4 or -1 all take the default branch and get the course 3 palette.
        switch (theme)
        {
            case 1:
                FadeLight(light1, course1_light);
                FadeLight(light2, course1_light2);
                tee.color = course1_tee;
                // The water color and gradient tween over one second and the lights over
                // rotateTime, while the tee, terrain and foliage materials switch immediately.
                water.DOColor(course1_water, 1).SetEase(Ease.InOutSine);
                FadeWaterGradient(waterGradient, course1_waterTop, course1_water);
                lowPolyWater.waveScale = course3_waveScale;
                green.color = course1_green;
                red.color = course1_red;
                brown.color = course1_brown;
                fall_leafs.color = course1_fall_leafs;
                green_leafs.color = course1_green_leafs;
                leafs.color = course1_leafs;
                light_wood.color = course1_light_wood;
                wood.color = course1_wood;
                stone.color = course1_stone;
                break;
            case 2:
                FadeLight(light1, course2_light);
                FadeLight(light2, course2_light2);
                tee.color = course2_tee;
                water.DOColor(course2_water, 1).SetEase(Ease.InOutSine);
                FadeWaterGradient(waterGradient, course2_waterTop, course2_water);
                lowPolyWater.waveScale = course3_waveScale;
                green.color = course2_green;
                red.color = course2_red;
                brown.color = course2_brown;
                fall_leafs.color = course2_fall_leafs;
                green_leafs.color = course2_green_leafs;
                leafs.color = course2_leafs;
                light_wood.color = course2_light_wood;
                wood.color = course2_wood;
                stone.color = course2_stone;
                break;
            default:
                FadeLight(light1, course3_light);
                FadeLight(light2, course3_light2);
                tee.color = course3_tee;
                water.DOColor(course3_water, 1).SetEase(Ease.InOutSine);
                FadeWaterGradient(waterGradient, course3_waterTop, course3_water);
                lowPolyWater.waveScale = course3_waveScale;
                green.color = course3_green;
                red.color = course3_red;
                brown.color = course3_brown;
                fall_leafs.color = course3_fall_leafs;
                green_leafs.color = course3_green_leafs;
                leafs.color = course3_leafs;
                light_wood.color = course3_light_wood;
                wood.color = course3_wood;
                stone.color = course3_stone;
                break;
        }
        // Runs after the switch for every theme, so snow is hidden in infinite mode even with the
        // course 3 palette.
        if(snow != null)
        {
            snow.SetActive(false);
        }
    }

    public void SetColorInternal(int theme)
    {
        switch (theme)
        {
            case 1:
                light1.color = course1_light;
                light2.color = course1_light2;
                tee.color = course1_tee;
                water.color = course1_water;
                // "_Color" takes the top water color and "_Color2" the base water color, the same
                // pairing FadeWaterGradient tweens.
                waterGradient.SetColor("_Color", course1_waterTop);
                waterGradient.SetColor("_Color2", course1_water);
                lowPolyWater.waveScale = course1_waveScale;
                green.color = course1_green;
                red.color = course1_red;
                brown.color = course1_brown;
                fall_leafs.color = course1_fall_leafs;
                green_leafs.color = course1_green_leafs;
                leafs.color = course1_leafs;
                light_wood.color = course1_light_wood;
                wood.color = course1_wood;
                stone.color = course1_stone;

                if (snow != null)
                {
                    snow.SetActive(false);
                }

                break;
            case 2:
                light1.color = course2_light;
                light2.color = course2_light2;
                tee.color = course2_tee;
                water.color = course2_water;
                waterGradient.SetColor("_Color", course2_waterTop);
                waterGradient.SetColor("_Color2", course2_water);
                lowPolyWater.waveScale = course2_waveScale ;
                green.color = course2_green;
                red.color = course2_red;
                brown.color = course2_brown;
                fall_leafs.color = course2_fall_leafs;
                green_leafs.color = course2_green_leafs;
                leafs.color = course2_leafs;
                light_wood.color = course2_light_wood;
                wood.color = course2_wood;
                stone.color = course2_stone;

                if (snow != null)
                {
                    snow.SetActive(false);
                }

                break;
            default:
                light1.color = course3_light;
                light2.color = course3_light2;
                tee.color = course3_tee;
                water.color = course3_water;
                waterGradient.SetColor("_Color", course3_waterTop);
                waterGradient.SetColor("_Color2", course3_water);
                lowPolyWater.waveScale = course3_waveScale;
                green.color = course3_green;
                red.color = course3_red;
                brown.color = course3_brown;
                fall_leafs.color = course3_fall_leafs;
                green_leafs.color = course3_green_leafs;
                leafs.color = course3_leafs;
                light_wood.color = course3_light_wood;
                wood.color = course3_wood;
                stone.color = course3_stone;

                // With performance mode on this does nothing, so snow keeps whatever active state
                // an earlier call left it in.
                if (snow != null && !SettingsController.IsPerformanceMode())
                {
                    snow.SetActive(true);
                }

                break;
        }

    }

    /// <summary>
    /// Only the water color and the two lights change, each over rotateTime with the water eased;
    /// the tee, terrain, gradient and wave scale keep their current values.
    /// </summary>
    public void SetColorInternalFade(int theme)
    {
        switch (theme)
        {
            case 1:
                water.DOColor(course1_water, LevelSelectController.rotateTime).SetEase(Ease.InOutSine);
                FadeLight(light1, course1_light);
                FadeLight(light2, course1_light2);
                break;
            case 2:
                water.DOColor(course2_water, LevelSelectController.rotateTime).SetEase(Ease.InOutSine);
                FadeLight(light1, course2_light);
                FadeLight(light2, course2_light2);
                break;
            default:
                water.DOColor(course3_water, LevelSelectController.rotateTime).SetEase(Ease.InOutSine);
                FadeLight(light1, course3_light);
                FadeLight(light2, course3_light2);
                break;
        }
    }

    /// <summary>
    /// The fixed 0.025 stays in effect until a later SetColor or ReplaceColors call assigns a
    /// palette's wave scale again.
    /// </summary>
    public static void StillWater()
    {
        instance.lowPolyWater.waveScale = 0.025f;
    }

    public static void ReplaceColors(GameObject parentObject, int theme)
    {
        instance.ReplaceColorsInternal(parentObject, theme);
    }

    /// <summary>
    /// Colors are applied to the shared materials first, so the copies made below start from the
    /// requested theme's colors.
    /// </summary>
    public void ReplaceColorsInternal(GameObject parentObject, int theme)
    {
        SetColorInternal(theme);

        Renderer[] children = parentObject.GetComponentsInChildren<Renderer>();
        foreach(Renderer ren in children)
        {
            // Builds a new array and assigns it back because changing elements of the array
            // returned by `materials` would not update the renderer.
            Material[] mats = new Material[ren.materials.Length];
            for (int i = 0; i < ren.materials.Length; i++)
            {
                // Each copy belongs to this renderer alone, so later theme changes to the shared
                // materials do not recolor this object.
                var mat = new Material(ren.materials[i]);
                mats[i] = mat;
            }
            ren.materials = mats;
        }
    }

    /// <summary>
    /// The getter and setter lambdas capture `light`, letting DOTween interpolate from the light's
    /// current color to `toColor` over rotateTime.
    /// </summary>
    private void FadeLight(Light light, Color toColor)
    {
        DOTween.To(
            () => light.color,
            x => light.color = x,
            toColor,
            LevelSelectController.rotateTime
        );
    }

    /// <summary>
    /// Both gradient colors tween from their current values over a fixed one second, independent of
    /// rotateTime, matching the one-second water tween in SetColorInternalInfinite.
    /// </summary>
    private void FadeWaterGradient(Material waterGradient, Color toColorTop, Color toColorBottom)
    {
        DOTween.To(
            () => waterGradient.GetColor("_Color"),
            x => waterGradient.SetColor("_Color", x),
            toColorTop,
            1f
        );

        DOTween.To(
            () => waterGradient.GetColor("_Color2"),
            x => waterGradient.SetColor("_Color2", x),
            toColorBottom,
            1f
        );
    }
}
