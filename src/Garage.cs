using UnityEngine;

/// <summary>
/// Horizontal carousel of bus previews rendered by a dedicated camera; item i sits at x = i *
/// itemDistances and the root is shifted left to bring the selected one to the centre.
/// </summary>
public class Garage : MonoBehaviour
{

	#region Editor fields

	[SerializeField]
	private Transform ItemsRoot;
	[SerializeField]
	private Camera RenderTargetCamera;
	[SerializeField]
	private float itemDistances;

	#endregion

	#region Control fields + properties

	/// <summary>
	/// startPosition is written but never read; the lerps start from currentPosition each frame.
	/// </summary>
	private Vector3 currentPosition, startPosition, targetPosition;
	private float lerpTime;
	// Eases the buses that are no longer selected back; advanced once a frame, restarted with
	// each slide.
	private float rotationLerpTime;
	private bool doLerp;
	private float startX;

	private int currentSelected;

	private GameObject[] vehicles;

	#endregion

	/// <summary>
	/// Raised with the index of the centred bus when the selection settles, on enable and on
	/// keyboard jumps.
	/// </summary>
	public SecetionChanged OnSelectionChanged;

	#region Initialization

	/// <summary>
	/// Moves all children of the specified root to the specified layer.
	/// </summary>
	/// <param name="root">The root transform.</param>
	/// <param name="layer">The layer to set.</param>
	void MoveToLayer (Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach (Transform t in root) {
			MoveToLayer (t, layer);
		}
	}

	/// <summary>
	/// Loads the specified Vehicle as Gameobject and adds it to the item list for rendering.
	/// </summary>
	/// <param name="parent">The parent.</param>
	/// <param name="asset">The Vehicle resource.</param>
	private void AddVehicle (Transform parent, GameObject asset)
	{
		// Each preview is a fresh instance under a per-index holder object, so rotations and tints
		// apply to the holder's subtree only.
		GameObject _item = Instantiate (asset.gameObject);
		_item.transform.position = Vector3.zero;
		_item.transform.rotation = Quaternion.identity;
		_item.transform.parent = parent;
	}

	/// <summary>
	/// Unity's Awake method
	/// Loads all Vehicle in the specified GameSettings and adds them to the render list.
	/// Creates the scene and camera for rendering.
	/// </summary>
	void Awake ()
	{
		VehicleInfo[] _vehicles = GameSettings.Instance.Buses;
		// vehicles is indexed in step with GameSettings.Instance.Buses; UpdateMaterials(int)
		// relies on both sharing the same index.
		vehicles = new GameObject[_vehicles.Length];
		for (int i = 0; i < vehicles.Length; i++) {
			GameObject _holder = new GameObject ("Item" + i);
			GameObject _menuGaragePrefab =  (GameObject)Resources.Load (_vehicles [i].MenuPrefabPath);

			AddVehicle(_holder.transform, _menuGaragePrefab.gameObject);
			_holder.transform.parent = ItemsRoot;
			_holder.transform.position = new Vector3 (i * itemDistances, 0, 0);
			_holder.transform.rotation = Quaternion.identity;
			vehicles [i] = _holder;
			// The whole subtree must be on this object's layer, because the render camera culls
			// everything else.
			MoveToLayer (_holder.transform, this.gameObject.layer);
		}
		// move item root to zero
		ItemsRoot.position = Vector3.zero;
		// Tilting the root by -30 degrees about X makes the items that are pushed back and up read
		// as a receding arc.
		ItemsRoot.rotation = Quaternion.AngleAxis (-30.0f, Vector3.right);

		// init renderer camera
		RenderTargetCamera.transform.position = new Vector3 (0, 0, -7f);
		// Example: layer 8 gives a mask of 256, so the camera draws only items on layer 8.
		RenderTargetCamera.cullingMask = 1 << this.gameObject.layer;
		// A transparent background lets the rendered items be composited over the menu UI.
		RenderTargetCamera.backgroundColor = new Color (0, 0, 0, 0);
	}

	void OnEnable ()
	{
		doLerp = false;
		currentSelected = GameSettings.Instance.SelectedBus;
		// Example: with SelectedBus 2 and itemDistances 5 the root moves to x = -10, which centres
		// item 2.
		currentPosition = new Vector3 (-currentSelected * itemDistances, 0, 0);
		ItemsRoot.position = currentPosition;

		if (OnSelectionChanged != null) {
			OnSelectionChanged (currentSelected);
		}

		UpdateMaterials ();

		//Reset Vehicle Rotation
		for (int i = 0; i < vehicles.Length; i++)
		{
			Transform _vehicle = vehicles[i].transform;
			// A factor of 1 returns the target directly, so this snaps the yaw away at once.
			_vehicle.rotation = Quaternion.Lerp(_vehicle.rotation, new Quaternion(_vehicle.rotation.x, 0, 0, _vehicle.rotation.w), 1.0f);
		}
	}

	#endregion

	#region Utility functions

	/// <summary>
	/// Updates all materials to match the lock state.
	/// </summary>
	void UpdateMaterials ()
	{
		// Every loop reads its lock state from Buses by index, so Buses must have at least
		// vehicles.Length entries.
		VehicleInfo[] _Vehicle = GameSettings.Instance.Buses;
		for (int i = 0; i < vehicles.Length; i++) {
			bool _unlocked = _Vehicle [i].Unlocked;
			Renderer[] renderers = vehicles [i].GetComponentsInChildren<Renderer> ();
			for (int j = 0; j < renderers.Length; j++) {
				// renderer.materials hands back per-renderer material instances, so tinting a
				// locked bus leaves the shared assets untouched.
				Material[] _materials = renderers [j].materials;
				for (int k = 0; k < _materials.Length; k++) {
					GameSettings.Instance.SetShaderVariables (
						_materials [k], 
						Vector3.one, 
						_unlocked ? Vector3.one : new Vector3 (0.2f, 0f, 0.7f),
						new Vector2 (1f, -1f),
						Vector3.one);
				}
			}
		}
	}

	/// <summary>
	/// Re-tints one item, for use after its lock state changes, without touching the rest.
	/// </summary>
	public void UpdateMaterials(int index)
	{
		VehicleInfo[] _Vehicle = GameSettings.Instance.Buses;
		bool _unlocked = _Vehicle [index].Unlocked;
		Renderer[] renderers = vehicles [index].GetComponentsInChildren<Renderer> ();
		for (int j = 0; j < renderers.Length; j++) {
			Material[] _materials = renderers [j].materials;
			for (int k = 0; k < _materials.Length; k++) {
				GameSettings.Instance.SetShaderVariables (
					_materials [k], 
					Vector3.one, 
					_unlocked ? Vector3.one : new Vector3 (0.2f, 0f, 0.7f),
					new Vector2 (1f, -1f),
					Vector3.one);
			}
		}
	}

	#endregion

	void Update ()
	{
		// calculate the distance to the center determining the current selected item
		int _index = 0;
		// The item whose world x is closest to zero is the centred one; the snap on release uses
		// it.
		float _distance = float.MaxValue;
		rotationLerpTime = Mathf.Min (rotationLerpTime + Time.deltaTime, 1.0f);
		for (int i = 0; i < vehicles.Length; i++) {
			Transform _item = vehicles [i].transform;
			float baseX = _item.position.x;
			float _distToCenter = Mathf.Abs (baseX);
			if (_distToCenter < _distance) {
				_distance = _distToCenter;
				_index = i;
			}
			// Lifting and pushing back by the distance from centre bends the row into an arc.
			// Example: x = 8 gives y = 2 and z = 8.
			_item.position = new Vector3 (baseX, _distToCenter / 4.0f, _distToCenter);
			// rotate selected map
			if (i == MenuVehicleSelection.actualBusIndex) {
				// The spin follows MenuVehicleSelection.actualBusIndex, not this class's
				// currentSelected.
				_item.Rotate (Vector3.up * 20 * Time.deltaTime);
			}
			else{
				if(_item.rotation.y != 0)
				{
					// At a factor of 1 the yaw left over is gone.
					_item.rotation = Quaternion.Lerp(_item.rotation, new Quaternion(_item.rotation.x, 0, 0, _item.rotation.w), rotationLerpTime);
				}
			}
		}

		if (Input.GetKeyDown (KeyCode.LeftArrow)) {
			// The bounds checks keep arrow keys inside 0 .. Buses.Length - 1; Up and Down jump to
			// the last and first bus.
			if (MenuVehicleSelection.actualBusIndex - 1 != -1)
				PcSpeedSwipe (MenuVehicleSelection.actualBusIndex - 1);
		}
		if (Input.GetKeyDown (KeyCode.RightArrow)) {
			if (MenuVehicleSelection.actualBusIndex + 1 != GameSettings.Instance.Buses.Length)
				PcSpeedSwipe (MenuVehicleSelection.actualBusIndex + 1);
		}
		if (Input.GetKeyDown (KeyCode.UpArrow)) {
			PcSpeedSwipe (GameSettings.Instance.Buses.Length - 1);
		}
		if (Input.GetKeyDown (KeyCode.DownArrow)) {
			PcSpeedSwipe (0);
		}

		// control to next map
		if (Input.GetMouseButtonDown (0)) {
			doLerp = false;
			startX = Input.mousePosition.x;
		} else if (Input.GetMouseButton (0)) {
			doLerp = false;
			// calculate the min map position with this we can control the movement offset
			float _minMapPosition = -(vehicles.Length - 1) * itemDistances;
			// Every 50 pixels of mouse travel move the row by one unit; startX is rebased each
			// frame so only the delta counts.
			float _offset = (Input.mousePosition.x - startX) / 50.0f;
			startX = Input.mousePosition.x;

			currentPosition = ItemsRoot.position;
			currentPosition.x += _offset;
			if (currentPosition.x > 0) {
				currentPosition.x = 0;
			}
			if (currentPosition.x < _minMapPosition) {
				currentPosition.x = _minMapPosition;
			}
			ItemsRoot.position = currentPosition;
		} else if (Input.GetMouseButtonUp (0)) {
			doLerp = true;
			startPosition = currentPosition;
			// The snap target centres the nearest item found at the top of this frame.
			targetPosition = new Vector3 (-_index * itemDistances, currentPosition.y, currentPosition.z);
			lerpTime = 0;
			rotationLerpTime = 0;
			if (_index != currentSelected) {
				currentSelected = _index;
				if (OnSelectionChanged != null) {
					OnSelectionChanged (_index);
				}
			}
		}
		if (doLerp) {
			lerpTime += Time.deltaTime;
			if (lerpTime > 1.0f) {
				lerpTime = 1.0f;
				doLerp = false;
			}
			// The lerp starts from the moving current position each frame, so it eases out and
			// reaches the target once lerpTime hits 1.
			currentPosition = Vector3.Lerp (currentPosition, targetPosition, lerpTime);
			ItemsRoot.position = currentPosition;
		}
	}

	private void PcSpeedSwipe (int index)
	{
		// A key that lands on the bus already centred raises the event here; a new index raises
		// it below, so one keypress raises it once.
		if (index == currentSelected && OnSelectionChanged != null) {
			OnSelectionChanged (index);
		}
		// calculate the min map position with this we can control the movement offset
		float _minMapPosition = -(vehicles.Length - 1) * itemDistances;
		// With no drag running, this offset comes from the mouse moving since the last press or
		// key.
		float _offset = (Input.mousePosition.x - startX) / 50.0f;
		startX = Input.mousePosition.x;

		currentPosition = ItemsRoot.position;
		currentPosition.x += _offset;
		if (currentPosition.x > 0) {
			currentPosition.x = 0;
		}
		if (currentPosition.x < _minMapPosition) {
			currentPosition.x = _minMapPosition;
		}
		ItemsRoot.position = currentPosition;
		doLerp = true;
		startPosition = currentPosition;
		targetPosition = new Vector3 (-index * itemDistances, currentPosition.y, currentPosition.z);
		lerpTime = 0;
		rotationLerpTime = 0;
		if (index != currentSelected) {
			currentSelected = index;
			if (OnSelectionChanged != null) {
				OnSelectionChanged (index);
			}
		}
		// Only the first lerp step happens here; Update continues it while doLerp is true.
		if (doLerp) {
			lerpTime += Time.deltaTime;
			if (lerpTime > 1.0f) {
				lerpTime = 1.0f;
				doLerp = false;
			}
			currentPosition = Vector3.Lerp (currentPosition, targetPosition, lerpTime);
			ItemsRoot.position = currentPosition;
		}
	}
}
