using UnityEngine;
#pragma warning disable 0618

/// <summary>
/// Map carousel; works like Garage but with scene previews, a faster drag and an idle pose of
/// 30/180 degrees.
/// </summary>
public class Maps : MonoBehaviour {

    #region Editor fields

	[SerializeField]
	private Transform ItemsRoot;
	[SerializeField]
	private Camera RenderTargetCamera;
	[SerializeField]
	private float itemDistances;

	#endregion

	#region Control fields + properties

	private Vector3 currentPosition, startPosition, targetPosition;
	private float lerpTime;
	// Eases the maps that are not selected to their idle pose; advanced once a frame, restarted
	// with each slide.
	private float rotationLerpTime;
    /// <summary>
    /// idDarkness is not used.
    /// </summary>
    private int idDarkness;

	private bool doLerp;
	private float startX;

	private int currentSelected;
	/// <summary>
	/// Index of the map last centred by a drag release, or the saved scene on enable.
	/// </summary>
	public int Selected{
		get{ return currentSelected;}
	}

	private GameObject[] maps;

	#endregion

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
	/// Unity's Awake method
	/// Loads all maps in the specified GameSettings and adds them to the map list.
	/// Creates the scene and camera for rendering.
	/// </summary>
	void Awake ()
	{
		GameSceneInfo[] _Scenes = GameSettings.Instance.Scenes;
		maps = new GameObject[_Scenes.Length];
		for (int i = 0; i < maps.Length; i++) {
			GameObject _map = new GameObject ("Item" + i);
			// Preview is a Resources path; the cast yields null if the asset is not a GameObject.
			GameObject _mapAsset = Instantiate (Resources.Load (_Scenes [i].Preview)) as GameObject;
			_mapAsset.transform.position = new Vector3 (0, 0, 0);
			_mapAsset.transform.rotation = Quaternion.identity;
			_mapAsset.transform.parent = _map.transform;
			_map.name = "Item" + i;
			_map.transform.parent = ItemsRoot;
			_map.transform.position = new Vector3 (i * itemDistances, 0, 0);
			// Holders face backwards (180 degrees about Y) so the previews turn toward the camera
			// at -Z.
			_map.transform.rotation = Quaternion.AngleAxis (180, Vector3.up);
			_map.SetActive(true);
			maps [i] = _map;
			// The camera culls by this object's layer, so every preview object has to move to it.
			MoveToLayer (_map.transform, this.gameObject.layer);
		}
		// move item root to zero
		ItemsRoot.position = Vector3.zero;
		ItemsRoot.rotation = Quaternion.AngleAxis (-30.0f, Vector3.right);

		// init renderer camera
		RenderTargetCamera.transform.position = new Vector3 (0, 0, -20f);
		RenderTargetCamera.cullingMask = 1 << this.gameObject.layer;
		RenderTargetCamera.backgroundColor = new Color (0, 0, 0, 0);
	}

	void OnEnable ()
	{
		doLerp = false;
		currentSelected = GameSettings.Instance.SelectedScene;
		// Example: with SelectedScene 3 and itemDistances 10 the root sits at x = -30.
		currentPosition = new Vector3 (-currentSelected * itemDistances, 0, 0);
		ItemsRoot.position = currentPosition;

		if (OnSelectionChanged != null) {
			OnSelectionChanged (currentSelected);
		}

		UpdateMaterials ();
	}

	#endregion

	#region Utility functions

	/// <summary>
	/// Updates all materials to match the lock state.
	/// </summary>
	void UpdateMaterials ()
	{
		GameSceneInfo[] _Scenes = GameSettings.Instance.Scenes;
		// Unlike Garage this loops over Scenes, so maps and Scenes must have the same length.
		for (int i = 0; i < _Scenes.Length; i++) {
			bool _unlocked = _Scenes [i].Unlocked;
			Renderer[] renderers = maps [i].GetComponentsInChildren<Renderer> ();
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
	}

	public void UpdateMaterials(int index)
	{
		GameSceneInfo _Scene = GameSettings.Instance.Scenes [index];
		bool _unlocked = _Scene.Unlocked;
		Renderer[] renderers = maps [index].GetComponentsInChildren<Renderer> ();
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
		float _distance = float.MaxValue;
		rotationLerpTime = Mathf.Min (rotationLerpTime + Time.deltaTime, 1.0f);
		for (int i = 0; i < maps.Length; i++) {
			Transform _item = maps [i].transform;
			float baseX = _item.position.x;
			float _distToCenter = Mathf.Abs (baseX);
			if (_distToCenter < _distance) {
				_distance = _distToCenter;
				_index = i;
			}
			// Example: x = -12 gives y = 3 and z = 12, pushing side maps up and back.
			_item.position = new Vector3 (baseX, _distToCenter / 4.0f, _distToCenter);
			// rotate selected map
			if (i == MenuMapSelection.actualMapIndex) {
				_item.Rotate (Vector3.up * 20 * Time.deltaTime);
			}
			else{
				if(_item.rotation.y != 0)
				{
					// Maps ease back to 30/180 degrees rather than to a zero yaw.
					_item.rotation = Quaternion.Lerp (_item.rotation, Quaternion.Euler (30, 180, 0), rotationLerpTime);
				}
			}
		}

		// control to next map
		if (Input.GetMouseButtonDown (0)) {
			doLerp = false;
			startX = Input.mousePosition.x;
		} else if (Input.GetMouseButton (0)) {
			doLerp = false;
			// calculate the min map position with this we can control the movement offset
			float _minMapPosition = -(maps.Length - 1) * itemDistances;
			// Divided by 25 rather than Garage's 50, so maps scroll twice as fast per pixel.
			float _offset = (Input.mousePosition.x - startX) / 25.0f;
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
			// The snap target centres the map found nearest to zero at the top of this frame.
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
			// The lerp starts from the current position each frame, so it eases out and lands
			// exactly when lerpTime reaches 1.
			currentPosition = Vector3.Lerp (currentPosition, targetPosition, lerpTime);
			ItemsRoot.position = currentPosition;
		}
	}
}
