/*
 * On enable, shows the new level, triggers the driver's level-up animation and sound, and lists
 * each pickup's effect duration at that level. Escape goes back, and finishing activation records
 * the level as startLevel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Fame : CMenu
{

	[SerializeField]
	private Text level;
	[SerializeField]
	private Text shieldText;
	[SerializeField]
	private Text doublerText;
	[SerializeField]
	private Text magnetText;

	[SerializeField]
	private Pickups magnet;
	[SerializeField]
	private Pickups shield;
	[SerializeField]
	private Pickups dubler;

	void OnEnable()
	{
		level.text = GameSettings.Instance.Level.ToString();
		BusDriver3D.Instance.AnimLevelUp();

		SoundManager.Instance.PlaySoundGroup("driver_LevelUp", -1, -1f, false); 

		// The duration grows by one ninth of the base time per level above 1, so it doubles at
		// level 10; base 5 at level 4 gives 5 + 5/9 × 3 = 6.67 sec.
		shieldText.text = "DURATION: " + (shield.effectTime + shield.effectTime / 9f * (GameSettings.Instance.Level - 1)).ToString("0.00") + " sec";
		doublerText.text = "DURATION: " + (dubler.effectTime + dubler.effectTime / 9f * (GameSettings.Instance.Level - 1)).ToString("0.00") + " sec"; ;
		magnetText.text = "DURATION: " + (magnet.effectTime + magnet.effectTime / 9f * (GameSettings.Instance.Level - 1)).ToString("0.00") + " sec"; ;
	}
	void OnDisable()
	{
		BusDriver3D.Instance.AnimLevelUp();
	}
	
	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
			OnBack();
	}

	public override void OnActivateFinish ()
	{
		base.OnActivateFinish ();


		// startLevel catches up to Level here.
		GameSettings.Instance.startLevel = GameSettings.Instance.Level;

	}
}
