/*
 * Handles the in-game continue menu offered after a run ends. ContinueGame lets the player resume
 * once per run, normally after a rewarded video. ResumeGame stores the current stage, score and
 * coins in GameSettings and reloads the scene. ShowResults opens either the word-game reward popup
 * or the results, and CollectReward banks the run's coins, checks coin achievements, clears the
 * resume data, and then restarts or returns to the menu. UsedContinue is the shared flag: it is
 * set when a continue is spent and cleared in CollectReward.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Continue : CMenu
{
	[SerializeField]
	private Button continueButton;
	[SerializeField]
	private Button resultButton;
	
	private int plusCoin = 0;

	[SerializeField]
	private float driverDialogeDelay = 2.0f; 

	void OnEnable()
	{

		SoundManager.Instance.PlaySoundGroup("driver_Continue", -1, 1.0f, true); 
	}

	IEnumerator DialogeDelay()
	{
		yield return new WaitForSeconds(driverDialogeDelay); 

		SoundManager.Instance.PlaySoundGroup("driver_Continue", -1, -1f, false); 
	}
	
	public void ContinueGame()
	{
		// Outside the Windows editor, an unused continue is gated by a rewarded video; the
		// callback resumes on success, otherwise shows the results, and in both cases marks the
		// continue as spent.
		if(Application.platform != RuntimePlatform.WindowsEditor && GameSettings.Instance.UsedContinue == false)
			IronsourceManager.Instance.ShowRewardedVideo("Continue", (bool succes) => {
				if(succes)
				{
					UserAnalytics.VideoAdSeen(1); 
					ResumeGame();
				}
				else
				{
					MenuController.Instance.Show(IngameMenuController.Instance.GetResults()); 	
				}

				GameSettings.Instance.UsedContinue = true;
			}); 
		else if(Application.platform == RuntimePlatform.WindowsEditor && GameSettings.Instance.UsedContinue == false || 
		        (Application.platform == RuntimePlatform.OSXEditor && GameSettings.Instance.UsedContinue == false || 
		        Application.platform == RuntimePlatform.IPhonePlayer && GameSettings.Instance.UsedContinue == false)
		       )
		{
			// This branch runs only when the first test failed while UsedContinue was false, which
			// means the Windows editor, where the continue is spent without a video.
			GameSettings.Instance.UsedContinue = true; 	
			ResumeGame(); 
		}
	}
	
	public void ShowResults()
	{
		if(GameSettings.Instance.WordReward == true)
		{
			// WordReward is cleared before the popup is shown, so the next call shows the results.
			GameSettings.Instance.WordReward = false;
			MenuController.Instance.Show(IngameMenuController.Instance.WordGameRewardPopup()); 
		}
		else
		{
			MenuController.Instance.Show(IngameMenuController.Instance.GetResults()); 
		}
	}
	
	public void RestartGame()
	{
		UserAnalytics.GamesPlayedCounter(start: true); 
		Loading.LoadScene(SceneManager.GetActiveScene().name, true); 
	}

	public void ResumeGame()
	{
		UserAnalytics.GamesPlayedCounter(false, true); 
		// The resume stage is one before the current stage, floored at 0: stage 4 resumes at 3,
		// and stages 0 and 1 resume at 0.
		GameSettings.Instance.StartStage = MapGenerator.Instance.CurrentStage > 1 ? MapGenerator.Instance.CurrentStage - 1 : 0; 
		GameSettings.Instance.StartPoint = ScoreController.Instance.totalScore; 
		GameSettings.Instance.StartCoin = ScoreController.Instance.coins; 

		Loading.LoadScene(SceneManager.GetActiveScene().name, true);
	}

	public void CollectReward(bool restart)
	{
		GameSettings settings = GameSettings.Instance;

		// The run's coins plus bonus coins go to both the spendable balance and the lifetime
		// AllCoin total.
		settings.Coins += ScoreController.Instance.coins + ScoreController.Instance.pluscoins; 
		settings.AllCoin += ScoreController.Instance.coins + ScoreController.Instance.pluscoins;

		Gameservices.Instance.SubmitScoreToLeaderboard( settings.Scenes[settings.SelectedScene].LeaderboradID ); 

		// Thresholds are checked against the lifetime total on every collect, so achievements
		// already reached are submitted again each time.
		if(settings.AllCoin >= 5)
			Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_COINS_5"); 
		if(settings.AllCoin >= 500)
			Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_COINS_500"); 
		if(settings.AllCoin >= 1500)
			Gameservices.Instance.UnlockAchievement("ACHIEVEMENT_ID_COINS_1500"); 

		// Clearing the resume data and UsedContinue lets the next run start at stage 0 and
		// continue again.
		settings.StartStage = 0; 
		settings.UsedContinue = false;
		settings.StartPoint = 0; 
		settings.StartCoin = 0; 
		settings.Save(); 
		// The time scale is restored to normal before the scene changes.
		Time.timeScale = 1f;

		if(restart)
			RestartGame(); 
		else
			Loading.LoadScene("Menu", false); 
	}
}
