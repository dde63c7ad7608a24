/*
 * Bobs an object down and back up by bobDistance using sine-eased DOTween moves, each leg lasting
 * bobHalfTime seconds. BobTo and BobReturn start each other in turn. EndBob stops the chain only
 * after the object has returned to its rest position.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class LevelSelectBob : MonoBehaviour
{
    public float bobHalfTime = 1.25f;
    public float bobDistance = 0.25f;
    public bool forceBob;
    public float delayedForceBob;

    private Vector3 bobReturn;
    private Vector3 bobTo;
    private bool bobbing = false;

    void Start()
    {
        bobReturn = transform.localPosition;
        bobTo = bobReturn + new Vector3(0, -bobDistance, 0);

        if (forceBob)
        {
            StartCoroutine(DelayedStartBob(delayedForceBob));
        }
    }

    IEnumerator DelayedStartBob(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartBob();
    }

    public void StartBob()
    {
        bobbing = true;
        // Cancels any pending delayed start or running chain, so two loops never drive the tween
        // at once.
        StopAllCoroutines();
        StartCoroutine(BobTo());
    }

    public void EndBob()
    {
        bobbing = false;
    }

    IEnumerator BobReturn()
    {
        this.gameObject.transform.DOLocalMove(bobReturn, bobHalfTime).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(bobHalfTime);
        if (bobbing)
        {
            StartCoroutine(BobTo());
        }
    }

    IEnumerator BobTo()
    {
        this.gameObject.transform.DOLocalMove(bobTo, bobHalfTime).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(bobHalfTime);
        StartCoroutine(BobReturn());
    }
}
