/*
 * Shows a free gift box rendered offscreen and lets the player claim its coins. Awake builds a rig
 * under one root: a camera drawing only renderedLayer into targetTexture, plus an empty holder.
 * OnEnable rebuilds the box in that holder and wires both buttons to ClaimFreeCoin. Claiming
 * grants the coins, plays the pop, reveals the price label after a delay and rewires the buttons
 * to end the coin flight; Update closes the menu through OnBack once that end state has played.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
#pragma warning disable 0618

public class Giftmenu : CMenu
{
	private GameObject rtUnlock;
	private GameObject goItem;

	#region Editor fields

	[SerializeField, Layer, Header ("RT Properties")]
	private int renderedLayer;
	[SerializeField]
	private RenderTexture targetTexture;
	[SerializeField]
	private float cameraDistance;
	[SerializeField]
	private float viewingAngle;
	[SerializeField]
	private GameObject boxPre;
	[SerializeField]
	private Text nextGift;
	[SerializeField]
	private Text priceText;
	[SerializeField]
	private GameObject priceTextParent;
	[SerializeField]
	private Button button;
	[SerializeField]
	private Button GetButton;
	[SerializeField]
	private Button giftAnimButton;
	[SerializeField]
	private Text buttonText;

	#endregion

	#region Initialization

	private GameObject Coins;
	private Animator coinsAnimator;

	private GameObject giftBox;


	protected override void Awake ()
	{
		base.Awake ();

		rtUnlock = new GameObject ("rtGift");
		// Init Renderer
		GameObject _camera = new GameObject ("RTCamera");
		Camera _c = _camera.AddComponent<Camera> ();
		_camera.transform.parent = rtUnlock.transform;
		_c.clearFlags = CameraClearFlags.SolidColor;
		_c.backgroundColor = new Color (0, 0, 0, 0);
		_c.targetTexture = targetTexture;
		// With renderedLayer 8 the mask is 256, so the camera draws nothing but that layer.
		_c.cullingMask = 1 << renderedLayer;
		_camera.transform.position = new Vector3 (0, 0, -cameraDistance);
		var _bend = _camera.AddComponent <Bend> ();
		_bend.Off = true;

		goItem = new GameObject ("Gift");
		goItem.transform.parent = rtUnlock.transform;
	}


	/// <summary>
	/// Moves all children of the specified root to the specified layer.
	/// </summary>
	/// <param name="root">The root transform.</param>
	/// <param name="layer">The layer to set.</param>
	void MoveToLayer (Transform root, int layer)
	{
		// Recursion reaches every descendant, not only direct children.
		root.gameObject.layer = layer;
		foreach (Transform t in root) {
			MoveToLayer (t, layer);
		}
	}
		

	void OnEnable ()
	{
		// Skipped until Awake has built the rig.
		if(rtUnlock != null ){
			rtUnlock.SetActive(true);
			button.gameObject.SetActive(true);
			Transform _tItem = goItem.transform;
			// Destroy takes effect after the frame, so the children stay in place and indexing up
			// to childCount still works.
			for(int i = 0; i < _tItem.childCount; i++){
				Destroy(_tItem.GetChild(i).gameObject);
			}

			giftBox = Instantiate(boxPre);
			giftBox.transform.localScale = Vector3.one;
			giftBox.transform.parent = goItem.transform;
			giftBox.transform.localPosition = new Vector3(0, -3.4f, 2.5f);


			Coins = giftBox.transform.FindChild("Coins").gameObject;
			if(Coins != null){
				coinsAnimator = Coins.GetComponent<Animator>();
			}
			priceTextParent.SetActive(false);
			Coins.GetComponent<countUpGiftCoin>().giftBut = button;
			// Clearing first keeps repeated enables from stacking listeners, so one click claims
			// once.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener (() => {
				ClaimFreeCoin();
			});
			giftAnimButton.onClick.RemoveAllListeners();
			giftAnimButton.onClick.AddListener (() => {
				ClaimFreeCoin();
			});
			// Opening the gift advances the tutorial from FreeGift to BusUnlock.
			if (GameSettings.Instance.tutorialState == TutorialStates.FreeGift) {
				GameSettings.Instance.tutorialState = TutorialStates.BusUnlock;
				GameSettings.Instance.newState = true;
			}
		}

	}
	public void ClaimFreeCoin(){
		GameSettings.Instance.OpenedGiftsNum++;
		GameSettings.Instance.ClaimFreeCoin ();
		// For example mFreeCoin 5 shows "50".
		priceText.text = (GameSettings.Instance.mFreeCoin*10) + "";
		button.gameObject.SetActive(false);

		StopCoroutine(ButtonFadeWait());
		StartCoroutine(ButtonFadeWait());
		giftBox.GetComponent<RandomIdleInt>().PlayGiftPop();
		// After a claim both buttons are rewired, so further clicks finish the coin flight instead
		// of claiming again.
		giftAnimButton.onClick.RemoveAllListeners();
		giftAnimButton.onClick.AddListener (() => {
			giftBox.GetComponent<RandomIdleInt>().CoinFlewUpEnd();
		});
		GetButton.onClick.RemoveAllListeners();
		GetButton.onClick.AddListener (() => {
			giftBox.GetComponent<RandomIdleInt>().CoinFlewUpEnd();
		});
	}
	IEnumerator ButtonFadeWait(){
		// Unscaled time keeps the 1.35 s delay running whatever Time.timeScale is.
		float timer = 1.35f;
		while (timer > 0) {
			timer -= Time.unscaledDeltaTime;
			yield return null;
		}
		priceTextParent.SetActive(true);
	}
	#endregion

	void OnDisable ()
	{
		if (rtUnlock) {
			rtUnlock.SetActive (false);
		}
	}

	void Update(){
		if (Input.GetKeyDown (KeyCode.Escape)) {
			OnBack();
		}
		// Two-digit padding turns 1:5:9 into 01:05:09.
		nextGift.text = "NEXT GIFT READY IN: " + GameSettings.Instance.FreeCoinTime.Hour.ToString("00") + ":" + GameSettings.Instance.FreeCoinTime.Minute.ToString("00") + ":" + GameSettings.Instance.FreeCoinTime.Second.ToString("00");
		if (Coins != null) {
			if(Coins.activeSelf){
				AnimatorStateInfo animatorState = coinsAnimator.GetCurrentAnimatorStateInfo(layerIndex: 0);
				
				// normalizedTime reaches 1 when the end state has played through once.
				if(animatorState.IsName("GiftBox_Coin_FlewUp_End") && animatorState.normalizedTime >= 1){
					OnBack();
				}
			}
		}
	}
}
