/*
 * Google Play wrapper for the leaderboard and achievements. It sends the saved total score to a
 * fixed leaderboard and unlocks achievements by name.
 */
using UnityEngine;

/// <summary>
/// Play service control.
/// </summary>
public class PlayServiceCon : MonoBehaviour 
{
	private GameManager gameManager;

	void Awake()
	{
		gameManager = GameManager.Instance;
	}

	public void showLeaderBoard()
	{	
		GooglePlayManager.instance.ShowLeaderBoardsUI(); 
	}
	
	public void submitScore()
	{
		
		// This uses gameManager as cached in Awake, so it needs Awake to have run first.
		GooglePlayManager.instance.SubmitScore (Constants.LEADERBOARD_NAME, gameManager.gameData.totalScore);

	}


	
	private void ResetBoard() 
	{	
		GooglePlayManager.instance.ResetLeaderBoard(Constants.LEADERBOARD_ID);
	}


	public void showAchievementsUI() {
		
		GooglePlayManager.instance.ShowAchievementsUI();
	}

    public void reportAchievement(string name)
    {
        GooglePlayManager.instance.UnlockAchievement(name);

    }
	

	private void ResetAllAchievements() 
	{
		GooglePlayManager.instance.ResetAllAchievements();
	}




}
