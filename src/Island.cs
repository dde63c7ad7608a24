/*
 * Marker component for the island prefabs that LevelBuilder scatters below the course.
 */
using UnityEngine;

public class Island : MonoBehaviour
{
}
