/*
 * Runs the lunch-box unlock screen. On enable it rebuilds an off-screen render rig with a box
 * prefab, picks a random coin-locked bus whose Rarity is at most the player's Level, unlocks it in
 * GameSettings at once and instantiates its menu model inside the prefab's "bus" child. The player
 * then picks one of three boxes through SelectBox, which starts the matching box animation and
 * charges UnlockCoinCount coins. Update reveals the select, info and back panels once the bus
 * holder is active, and OnSelect makes the won bus the selected one before going back. OnDisable
 * hides the rig and the panels so the next opening starts over.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BusUnlocker : CMenu
{
	

	


	#region Window System

	[SerializeField]
	private GameObject back;
	[SerializeField]
	private GameObject select;
	[SerializeField]
	private GameObject infos;
	[SerializeField]
	private GameObject New;

	/// <summary>
	/// True when the drawn bus was still locked before this unlock; it drives the New badge.
	/// </summary>
	private bool newBus;
	[SerializeField]
	private Text Name;
	[SerializeField]
	private Text Description;
	
	private GameObject vhc;
	private GameObject lunchBoxes; 

	private GameObject rtUnlock = null;
	private GameObject goItem;
	[SerializeField]
	private Animator cimkeAnimator;
	
	
	#region RT Settings
	
	[Layer]
	[SerializeField]
	[Header("RT Properties")]
	private int renderedLayer;  
	[SerializeField]
	private RenderTexture targetTexture;
	[SerializeField]
	private float cameraDistance;
	[SerializeField]
	private float viewingAngle;
	[SerializeField]
	GameObject boxesPre; 
	[SerializeField]
	GameObject selectDescript; 

	#endregion

	#endregion
	[SerializeField]
	Text CoinText;

	protected override void Awake()
	{
		base.Awake(); 

		rtUnlock = new GameObject("rtUnlock");

		GameObject rtCamera = new GameObject("RTCamera");
		Camera cam = rtCamera.AddComponent<Camera>(); 
		rtCamera.transform.parent = rtUnlock.transform;
		cam.clearFlags = CameraClearFlags.SolidColor; 
		cam.backgroundColor = new Color(0, 0, 0, 0); 
		cam.rect = new Rect(new Vector2(0.0f, 0.0f), new Vector2(1.0f, 2.0f) );
		
		cam.targetTexture = targetTexture; 
		// Only renderedLayer is drawn, so the vehicle is retagged with MoveToLayer after it is
		// instantiated.
		cam.cullingMask = 1 << renderedLayer; 
		
		rtCamera.transform.position = new Vector3(0, 0, -cameraDistance); 
		
		Bend bend = rtCamera.AddComponent<Bend>();
		bend.Off = true; 
		
		goItem = new GameObject("Wined Vehicle"); 
		goItem.transform.parent = rtUnlock.transform;
	}

	GameObject busHolder; 
	VehicleInfo bus; 
	Animator animator; 
	private void CreateWinedCar()
	{
		if(goItem == null)
			return; 

		Transform root = goItem.transform;

		// Clears the previous box prefab and vehicle before a new one is built.
		for(int i = 0; i < root.childCount; ++i)
			Destroy(root.GetChild(i).gameObject); 

		lunchBoxes = Instantiate(boxesPre); 
		animator = lunchBoxes.GetComponent<Animator>();
		lunchBoxes.transform.localScale = Vector3.one;
		lunchBoxes.transform.parent = goItem.transform;
		// Position and rotation are set after parenting, so they are relative to goItem: the boxes
		// sit 7 units along its z axis and are tilted -30 degrees about x.
		lunchBoxes.transform.localPosition = new Vector3(0, 0, 7); 
		lunchBoxes.transform.localRotation = Quaternion.AngleAxis(-30f, Vector3.right); 
		// The vehicle is later parented under this "bus" child, so it follows that child's
		// transform.
		busHolder = lunchBoxes.transform.FindChild("bus").gameObject; 

		List<VehicleInfo> vehiTmp = new List<VehicleInfo>();
		// Candidates are only coin-locked buses with Rarity at most Level, already unlocked ones
		// included; at Level 2, buses of Rarity 1 and 2 qualify and Rarity 3 does not. At least
		// one candidate is needed for the pick below.
		foreach (VehicleInfo vh in GameSettings.Instance.Buses)
		{
			if (vh.LockType == BusLockType.Coin && vh.Rarity <= GameSettings.Instance.Level)
			{
				vehiTmp.Add(vh);
			}
		}
		
		bus = vehiTmp[UnityEngine.Random.Range(0, vehiTmp.Count)];
		Name.text = bus.VehicleName;
		Description.text = bus.VehicleDescription;

		// Read before UnlockBus is called, so it reflects whether the bus was locked before this
		// draw.
		if (bus.unlocked == false)
		{
			newBus = true;
		}
		else
		{
			newBus = false;
		}

		// The unlock happens as soon as the screen opens, before the player picks any box.
		GameSettings.Instance.UnlockBus(bus.VehicleName);
		UserAnalytics.UnlockEvent(eUnlockType.lunchbox, Array.IndexOf(GameSettings.Instance.Buses, bus));
		
		vhc = Instantiate(Resources.Load(bus.MenuPrefabPath)) as GameObject;
		vhc.transform.localScale = Vector3.one; 
		vhc.transform.parent = busHolder.transform;
		vhc.transform.localPosition = Vector3.zero;
		vhc.transform.localRotation = Quaternion.AngleAxis(0f, Vector3.right); 

		MoveToLayer(vhc.transform, renderedLayer);
	}
	
	private void Update()
	{
		if (vhc != null)
		{
			// Spins the vehicle 20 degrees per second around its up axis.
			vhc.transform.Rotate(Vector3.up * 20 * Time.deltaTime);
		}

		// back doubles as a flag: once it is shown this block stops running, so the panels are
		// switched on only once per opening, and OnDisable hides back again.
		if (busHolder.activeSelf && !back.activeSelf)
		{	
			select.SetActive(true);
			infos.SetActive(true);
			back.SetActive(true);
			New.SetActive(newBus);
		}

		if(Input.GetKeyDown(KeyCode.Escape))
			OnBack();
	}
	
	private void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform item in root)
		{
			MoveToLayer(item, layer);
		}
	}

	/// <summary>
	/// Indices 1, 2 and 3 set the red, yellow or blue animator bool; any other index plays no box
	/// animation but still runs the rest, including the coin charge.
	/// </summary>
	public void SelectBox (int index)
	{
		switch (index)
		{
			case 1:
				animator.SetBool("red", true);
				break;
			case 2:
				animator.SetBool("yellow", true);
				break;
			case 3:
				animator.SetBool("blue", true);
				break;
		}
		cimkeAnimator.SetBool("fadeout", true);
		Buttons.SetActive(false);
		// Coins are charged and saved at once, and Buttons is shown again only by OnEnable.
		GameSettings.Instance.Coins -= GameSettings.Instance.UnlockCoinCount;
		GameSettings.Instance.Save();
		CoinText.text = GameSettings.Instance.Coins.ToString();
		selectDescript.SetActive(false);
		
	}
	[SerializeField]
	GameObject Buttons;
	void OnEnable()
	{
		if (rtUnlock != null)
		{
			rtUnlock.SetActive(true);
			New.SetActive(false);
			CreateWinedCar();
			Buttons.SetActive(true); 
		}
		selectDescript.SetActive(true);

		// Every opening resets the tutorial state to None and saves it.
		GameSettings.Instance.tutorialState = TutorialStates.None; 
		GameSettings.Instance.Save();
	}

	void OnDisable()
	{
		if (rtUnlock)
		{
			rtUnlock.SetActive(false);
		}
		select.SetActive(false);
		infos.SetActive(false);
		back.SetActive(false);
	}
	public void OnSelect()
	{
		// Stores the bus by the index looked up from its name, then saves before leaving.
		GameSettings.Instance.SelectedBus = GameSettings.Instance.GetBusIndexByName(bus.VehicleName);
		GameSettings.Instance.Save();
		OnBack(); 
	}
	

	public override void OnBack()
	{
		base.OnBack(); 

	}
}
