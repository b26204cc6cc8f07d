using UnityEngine;

public class MainMenu : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
		
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Stores the chosen level for GameMenu.Start to read, then loads the game scene.
	/// </summary>
	public void SelectLevel(int level)
	{
		PlayerPrefs.SetInt ("CurrentLevel", level);
		Application.LoadLevel ("Game");
	}
}
