using System.IO;
using UnityEngine;

/// <summary>
/// Cloud save control: uploads the save file as a new snapshot, and makes a snapshot picked in
/// the saved-games UI the save.
/// </summary>
public class SavedGameCon : MonoBehaviour 
{
	private string SavePath
	{
		get { return Application.persistentDataPath + "/gamedata.dat"; }
	}

	public void CreateNewSnapshot()
	{
		GameManager.Instance.GameDataSave();
		SavedGamesService.CreateNewSnapshot(File.ReadAllBytes(SavePath));
	}

	public void ShowSavedGamesUI()
	{
		SavedGamesService.ShowSavedGamesUI(OnSnapshotPicked);
	}

	private void OnSnapshotPicked(byte[] data)
	{
		File.WriteAllBytes(SavePath, data);
		GameManager.Instance.GameDataLoad();
		// The menu is rebuilt so every panel shows the loaded save.
		Application.LoadLevel(Constants.MAIN_SCENE);
	}
}
