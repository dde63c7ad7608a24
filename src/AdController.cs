/*
 * Drives the rewarded-video mulligan button through Unity Ads. Each frame, Update checks the SDK
 * state and activates exactly one of adButton, adLoading or adError. ShowAd plays the
 * rewardedVideo placement only when it is ready. HandleShowResult grants a mulligan and logs
 * analytics only when the ad finished; skips and failures are just logged.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdController : MonoBehaviour
{
	public static AdController instance;

	public GameController gameController;

	protected string adUnitId;
	public GameObject adButton;
	public GameObject adLoading;
	public GameObject adError;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if (!Advertisement.isInitialized) {
			SetAdError ();
		} else if (Advertisement.IsReady ("rewardedVideo")) {
			SetAdAvailable ();
		} else {
			SetAdLoading ();
		}
	}

	//Used to show the ad.
	//Added to the Mulligan button.
	public static void ShowAd()
	{
		if (Advertisement.isInitialized && Advertisement.IsReady ("rewardedVideo")) {
			ShowOptions options = new ShowOptions () { resultCallback = HandleShowResult };
			Advertisement.Show ("rewardedVideo", options);
		}
	}

	public static void HandleShowResult(ShowResult result)
	{
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			// When gameController is unassigned the mulligan is skipped, but the completed ad is
			// still logged to analytics.
			if (instance.gameController != null) {
				instance.gameController.Mulligan ();
			}
			Analytics.LogAdComplete ();
			break;
			case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
			case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}
	}

	public void SetAdAvailable()
	{
		adLoading.SetActive (false);
		adError.SetActive (false);
		adButton.SetActive (true);
	}

	public void SetAdLoading()
	{
		adButton.SetActive (false);
		adError.SetActive (false);
		adLoading.SetActive (true);
	}

	public void SetAdError()
	{
		adButton.SetActive (false);
		adLoading.SetActive (false);
		adError.SetActive (true);
	}
}
