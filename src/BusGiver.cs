/*
 * Shows a newly unlocked vehicle by rendering it off-screen into a RenderTexture. Awake builds a
 * hidden rig once: a root object that holds a camera drawing only renderedLayer and an empty pivot
 * tilted by viewingAngle. Each OnEnable reactivates the rig and swaps in the first vehicle queued
 * in GameSettings.unlockedCar, fills the name and description texts and consumes that queue entry.
 * OnDisable hides the rig, and Update sways the shown vehicle around Angle and goes back on
 * Escape.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusGiver : CMenu
{
	[SerializeField]
	private Text Name;
	[SerializeField]
	private Text Description;
	[SerializeField]
	private float Angle;
	[SerializeField]
	private float deltaAngle;
	[SerializeField]
	private float moveAngleSpeed;
	private float moveTime; 

	private GameObject vhc; 
	
	private GameObject rtUnlock = null; 
	private GameObject goItem;
	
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
	
	#endregion
	
	Transform rotatedSelection; 
	
	protected override void Awake()
	{
		base.Awake(); 
		
		
		rtUnlock = new GameObject("rtBusUnlock");
		
		GameObject rtCamera = new GameObject("RTCamera");
		Camera cam = rtCamera.AddComponent<Camera>(); 
		rtCamera.transform.parent = rtUnlock.transform;
		cam.clearFlags = CameraClearFlags.SolidColor; 
		// The clear colour is fully transparent, so the texture holds only the vehicle.
		cam.backgroundColor = new Color(0, 0, 0, 0); 
		
		cam.targetTexture = targetTexture; 
		// Only objects on renderedLayer are drawn, which is why MoveToLayer must retag the whole
		// instantiated vehicle.
		cam.cullingMask = 1 << renderedLayer; 
		
		rtCamera.transform.position = new Vector3(0, 0, -cameraDistance); 
		
		Bend bend = rtCamera.AddComponent<Bend>(); 
		bend.Off = true; 
		
		goItem = new GameObject("Wined Vehicle"); 
		goItem.transform.parent = rtUnlock.transform;
		goItem.transform.rotation = Quaternion.AngleAxis(viewingAngle, Vector3.right);
	}
	
	private void CreateWinedCarAndMap()
	{
		
		
		if(goItem == null)
			return; 
		
		Transform root = goItem.transform;
		
		// Old children are cleared so that repeated openings show just one vehicle.
		for(int i = 0; i < root.childCount; ++i)
			Destroy(root.GetChild(i).gameObject); 
		
		
		
		// Needs at least one queued entry, because index 0 is read here and removed at the end, so
		// each opening consumes one unlock.
		vhc = Instantiate(Resources.Load(GameSettings.Instance.unlockedCar[0].MenuPrefabPath)) as GameObject;
		vhc.transform.parent = goItem.transform;
		vhc.transform.localPosition = Vector3.zero;
		vhc.transform.localRotation = Quaternion.AngleAxis(Angle, Vector3.up); 
		
		rotatedSelection = vhc.transform;
		
		Name.text = GameSettings.Instance.unlockedCar[0].VehicleName + " Unlocked"; ;
		Description.text = GameSettings.Instance.unlockedCar[0].VehicleDescription;
		
		MoveToLayer(goItem.transform, renderedLayer);
		
		GameSettings.Instance.unlockedCar.RemoveAt(0);
		
	}
	
	private void Update()
	{
		if(rotatedSelection)
		{
			
			// moveTime is a phase in radians that advances by moveAngleSpeed per second, and
			// wrapping it at 2π keeps it small without changing the sine.
			moveTime += Time.deltaTime * moveAngleSpeed;
			if(moveTime > 2 * Mathf.PI)
				moveTime -= 2* Mathf.PI; 
			
			// The angle swings between Angle - deltaAngle and Angle + deltaAngle; for example,
			// Angle 30 and deltaAngle 10 give 40 at phase π/2 and 20 at 3π/2.
			float newAngle = Mathf.Sin(moveTime) * deltaAngle + Angle; 
			rotatedSelection.localRotation = Quaternion.AngleAxis(newAngle, Vector3.up); 
			
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
			OnBack();
	}
	
	/// <summary>
	/// Sets the layer on root and on every descendant by recursion, since a layer belongs to each
	/// GameObject and the camera's mask would otherwise skip child meshes.
	/// </summary>
	private void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform item in root)
		{
			MoveToLayer(item, layer);
		}
	}
	
	void OnEnable()
	{
		if (rtUnlock != null)
		{
			rtUnlock.SetActive(true);
			CreateWinedCarAndMap();
		}
	}
	
	void OnDisable()
	{
		if (rtUnlock)
		{
			rtUnlock.SetActive(false);
		}
	}
}
