using UnityEngine;
using System.Collections.Generic;

public class FoliageDimmer : MonoBehaviour
{
    public LayerMask foliageLayer;
    public Ball ball;
    public Camera cam;

    List<Foliage> obstructingFoliage = new List<Foliage>();

    void Update()
    {
        Ray ray = new Ray(cam.transform.position, ball.transform.position - cam.transform.position);
        float distance = Vector3.Distance(cam.transform.position, ball.transform.position);
        RaycastHit[] hits = Physics.RaycastAll(ray, distance, foliageLayer);

        obstructingFoliage.Clear();
        foreach (RaycastHit hit in hits)
        {
            Foliage foliage = hit.collider.gameObject.GetComponentInParent<Foliage>();

            if (!obstructingFoliage.Contains(foliage))
            {
                obstructingFoliage.Add(foliage);
            }
        }
    }
}
