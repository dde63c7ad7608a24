/*
 * Makes foliage between the camera and the ball see-through by swapping its renderer's materials
 * for transparent ones. A raycast each frame collects the distinct Foliage objects in the way;
 * each keeps a countdown that resets while obstructing and runs down once clear, after which the
 * original materials come back.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoliageDimmer : MonoBehaviour
{
    public LayerMask foliageLayer;
    public Ball ball;
    public Camera cam;

    List<Foliage> obstructingFoliage = new List<Foliage>();
    Dictionary<Foliage, float> dimmed = new Dictionary<Foliage, float>();

    void Update()
    {
        Ray ray = new Ray(cam.transform.position, ball.transform.position - cam.transform.position);
        float distance = Vector3.Distance(cam.transform.position, ball.transform.position);
        RaycastHit[] hits = Physics.RaycastAll(ray, distance, foliageLayer);

        obstructingFoliage.Clear();
        foreach (RaycastHit hit in hits)
        {
            Foliage foliage = hit.collider.gameObject.GetComponentInParent<Foliage>();

            // A single Foliage can own several colliders hit by the same ray, so duplicates are
            // skipped.
            if (foliage != null && !obstructingFoliage.Contains(foliage))
            {
                obstructingFoliage.Add(foliage);
            }
        }

        foreach (Foliage foliage in obstructingFoliage)
        {
            if (!dimmed.ContainsKey(foliage))
            {
                foliage.mr.materials = foliage.transparentMaterials.ToArray();
            }
            // Reset every frame the foliage obstructs, so the countdown starts only after it stops
            // blocking the view.
            dimmed[foliage] = foliage.transparencyTimer;
        }
        // Iterates over a copy of the keys because entries are removed from `dimmed` inside the
        // loop.
        foreach (Foliage foliage in new List<Foliage>(dimmed.Keys))
        {
            // Because of short-circuit evaluation, the timer only decrements while the foliage is
            // not obstructing.
            if (!obstructingFoliage.Contains(foliage) && (dimmed[foliage] -= Time.deltaTime) <= 0)
            {
                // Destroyed foliage compares equal to null in Unity, so its materials are not
                // touched but its entry is still removed.
                if (foliage != null)
                {
                    foliage.mr.materials = foliage.materials.ToArray();
                }
                dimmed.Remove(foliage);
            }
        }
    }
}
