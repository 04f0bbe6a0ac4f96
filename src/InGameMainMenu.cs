using UnityEngine;

/// <summary>
/// Menu im laufenden Spiel (zeigt bei Bedarf das Pausenmenu an).
/// </summary>
public class InGameMainMenu : CMenu {
    #region Editor fields

	[SerializeField]
	private CMenu pauseMenu;

	#endregion

	#region Control fields + properties

	#endregion

	#region Initialization

	/// <summary>
	/// Editors are left out so that pausing the player in the editor does not open the pause menu.
	/// </summary>
	private void OnApplicationPause(bool isPaused) {
		Logger.Log (Application.platform);
		if (isPaused && Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor) {
			OnPause ();
		}
	}

	private void OnApplicationFocus (bool isFocus)
	{
		Logger.Log (Application.platform);
		// Only a focus loss opens the pause menu; regaining the focus leaves the game as it is.
		if (!isFocus) {
			OnPause ();
		}
	}

	#endregion
	/// <summary>
	/// Zeigt die Pausenmenuklasse an.
	/// </summary>
	public void OnPause() {
		// Show does nothing while a menu switch is running or when the pause menu is already on
		// top.
		MenuController.Instance.Show(pauseMenu);
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			OnPause();
		}
	}
}
