/*
 * Scrolls a text element left across its parent at scrollSpeed units per second, and moves it back
 * to the right once it has fully left on the left.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Marquee : MonoBehaviour {
	private RectTransform marqueeRect;
	private Text marqueeText;

	public RectTransform parentRect;

	public float scrollSpeed = 50f;

	private bool scrolling;
	private float parentWidth;
	private float posY;
	
	// Use this for initialization
	void Start () {
		marqueeRect = GetComponent<RectTransform>();
		marqueeText = GetComponent<Text>();
		parentWidth = parentRect.rect.width;
	}
	
	public void Set(string message) {
		marqueeText.text = message;
		StartCoroutine(StartScroll());
	}
	
	private IEnumerator StartScroll() {
		yield return new WaitForSeconds(0.1f);
		posY = marqueeRect.anchoredPosition.y;
		// Start and end lie half the parent width plus half the text width from the centre: with a
		// parent 800 wide and text 400 wide they are 600 and -600, so one pass at 50 units per
		// second takes 24 seconds.
		marqueeRect.anchoredPosition = new Vector2(GetStartX(), posY);
		scrolling = true;
	}
	
	void Update() {
		if (!scrolling) return;
		marqueeRect.anchoredPosition -= new Vector2(scrollSpeed*Time.deltaTime, 0);
		if (marqueeRect.anchoredPosition.x < GetEndX()) {
			marqueeRect.anchoredPosition = new Vector2(GetStartX(), posY);
		}
	}
	
	float GetStartX() {
		return parentWidth / 2f + marqueeRect.rect.width / 2f;
	}
	
	float GetEndX() {
		return -parentWidth / 2f - marqueeRect.rect.width / 2f;
	}
}
