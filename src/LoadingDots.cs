/*
 * Bounces a row of dots in turn: each cycle puts every dot back at y 0, then raises and drops each
 * one, with each dot starting half a bounce after the previous one, and the cycle repeats every
 * repeatTime seconds.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class LoadingDots : MonoBehaviour {
	public List<GameObject> dots;
	
	public float repeatTime = 1f;
	public float bounceTime = .25f;
	public float bounceHeight = 10f;
	
	/////////////////////////////////////////////////////
	// Start
	/////////////////////////////////////////////////////
	void Start () {
		// repeatTime is raised to at least dots.Count × bounceTime, so 5 dots with 0.25 s bounces
		// make it 1.25 instead of 1.
		if (repeatTime < dots.Count*bounceTime) {
			repeatTime = dots.Count*bounceTime;
		}
		// InvokeRepeating finds Animate by its name, so renaming the method stops the animation.
		InvokeRepeating("Animate", 0, repeatTime);
	}
	
	/////////////////////////////////////////////////////
	// Animate
	/////////////////////////////////////////////////////
	private void Animate() {
		float startY = 0;

		// Move each dot
		for (int i = 0; i < dots.Count; i++) {
			// This local copy gives each closure its own dot index.
			int index = i;
			// Restore to starting position
			dots[index].transform.localPosition = new Vector3(dots[index].transform.localPosition.x, startY, dots[index].transform.localPosition.z);
			// Move Up
			dots[index].transform.DOLocalMoveY(dots[index].transform.localPosition.y + bounceHeight, bounceTime/2).SetDelay(index * bounceTime/2).SetEase(Ease.OutQuad).OnComplete(()=>{
				// Move Down
				dots[index].transform.DOLocalMoveY(dots[index].transform.localPosition.y - bounceHeight, bounceTime/2).SetEase(Ease.InQuad).OnComplete(()=>{
					// Restore to starting position
					dots[index].transform.localPosition = new Vector3(dots[index].transform.localPosition.x, startY, dots[index].transform.localPosition.z);
				});
			});
		}
		
	}
}
