/*
 * Cycles through a looping display of generated courses. Start loads holes 300 through 349 once
 * and hides each one, recording its difficulty, lowest height and center right after loading, at
 * matching list indexes. NextLevel hides the current course, shows the next, moves the GameMaster
 * object to that course's center, aligns the backgrounds with its lowest point and applies its
 * color.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfiniteSpinController : MonoBehaviour {

    public LevelBuilder levelBuilder;

    public List<GameObject> courseParents;

    public List<float> minYs;
    public List<int> difficulties;
    public List<Vector3> centers;

    public GameObject background_gradient;
    public GameObject background_water;
    public GameObject background_reflections;

    private int currentCourseIndex = 0;

    // Use this for initialization
    private void Start () {
        courseParents = new List<GameObject>();
        minYs = new List<float>();
        difficulties = new List<int>();
        centers = new List<Vector3>();
        
        for (int hole = 300; hole < 350; hole++)
        {
            Transform course = levelBuilder.LoadLevel(0, 0, hole);
            
            course.gameObject.SetActive(false);

            courseParents.Add(course.gameObject);
            difficulties.Add(GameMaster.CurrentGame().difficulty);
            minYs.Add(levelBuilder.minY);
            centers.Add(levelBuilder.levelCenter);
        }

        // The string must match the method name; the first call comes at once and later calls
        // every 2 seconds.
        InvokeRepeating("NextLevel", 0, 2);
    }

    public void NextLevel()
    {
        courseParents[currentCourseIndex].SetActive(false);
        // Wraps from the last of the 50 courses back to 0; the first call moves from index 0 to 1.
        currentCourseIndex = (currentCourseIndex + 1) % courseParents.Count;
        GameMaster.instance.transform.position = centers[currentCourseIndex];
        courseParents[currentCourseIndex].SetActive(true);
        courseParents[currentCourseIndex].transform.position = new Vector3(0, 0, 0);
        background_gradient.transform.position = new Vector3(0, minYs[currentCourseIndex] + 1.0f, 0);
        background_water.transform.position = new Vector3(0, minYs[currentCourseIndex] + 1.0f, 0);
        background_reflections.transform.position = new Vector3(0, minYs[currentCourseIndex] + 0.75f, 0);

        ColorController.SetColor(difficulties[currentCourseIndex]);
    }
}
