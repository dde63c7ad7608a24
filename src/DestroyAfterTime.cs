/*
 * Destroys its own GameObject once the time accumulated across frames exceeds destroyTime, which
 * defaults to three seconds.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    private float destroyCounter;
    public float destroyTime = 3;

    // Update is called once per frame
    void Update()
    {
        destroyCounter += Time.deltaTime;
        if(destroyCounter > destroyTime)
        {
            Destroy(gameObject);
        }
    }
}
