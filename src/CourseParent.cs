/*
 * Combines the course's colliders and then its meshes using the two combiner components on the
 * same object.
 */
using UnityEngine;

[RequireComponent(typeof(SimpleMeshColliderCombine))]
public class CourseParent : MonoBehaviour
{
    public void OptimizeMeshes()
    {
        GetComponent<SimpleMeshColliderCombine>().CombineMeshes();
        GetComponent<SimpleMeshCombine>().CombineMeshes(true);
    }
}
