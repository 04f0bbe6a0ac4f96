using UnityEngine;

public class InGamePause : CMenu {

	#region Editor fields

	#endregion

	#region Control fields + properties

	#endregion

	#region Initialization

	#endregion

	#region Button messages

	/// <summary>
	/// Button message handler to exit to main menu.
	/// </summary>
	public void OnMainMenu() {
		if (GameSettings.Instance.ingameTutorial) {
			// During the in-game tutorial the driver is reset before leaving.
			Driver.Instance.Reset ();
		}
		UserAnalytics.GamesPlayedCounter (false, false);
		Loading.LoadScene("Menu");
		// Time scale is restored after starting the load, because Activate left it near zero.
		Time.timeScale = 1;
	}
	#endregion

	public override void Activate (MenuSwitchHandler handler)
	{
		base.Activate (handler);
		// Near-zero rather than zero, so the game practically freezes while the menu fade
		// animation can still run.
		Time.timeScale = 0.00001f;// unity doesnt like 0... :/
		BusController.Instance.stopSpeedUpMode ();
	}

	public override void DeActivate (MenuSwitchHandler handler)
	{
		base.DeActivate (handler);
		// kleiner Hack da Driver beim setzen (durch Time.timeScale = 1) noch nicht instanziiert ist:
		BusController.Instance.ForceGodMode ();
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			OnMainMenu();
		}
	}
}
