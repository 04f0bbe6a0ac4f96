/*
 * Runs the map picker screen. Awake creates one hidden instance of the Maps prefab; enabling the
 * screen shows it and routes its selection callbacks to this menu, and disabling unhooks and hides
 * it. Each selection refreshes the name, description, puzzle progress and price, and rewires the
 * single select button to either select or buy that map. When online, the store inventory is
 * queried for the locked maps: purchased ones unlock and unpurchased ones receive their store
 * price.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuMapSelection : CMenu 
{
    [SerializeField]
    private Maps mapsPrefab;
    private Maps mapsInstance;
    [SerializeField]
    private Text mapName;
    [SerializeField]
    private Text mapDesc;
    [SerializeField]
    private Text mapPuzzleText;
    [SerializeField]
    private Text mapPrice;
    [SerializeField]
    private Button selectBtn;
    private Text selectBtnText;
    [SerializeField]
    private Text population;
    [SerializeField]
    private Text extremity;
    /// <summary>
    /// Static and public, so the last viewed map index stays readable after this menu closes.
    /// </summary>
    public static int actualMapIndex = 0;

    protected override void Awake()
    {
        base.Awake();
        var mapsGO = Instantiate(mapsPrefab.gameObject, Vector3.zero, Quaternion.identity);
        mapsInstance = mapsGO.GetComponent<Maps>();
        selectBtnText = selectBtn.GetComponentInChildren<Text>();
        mapsGO.SetActive(false);
    }

    /// <summary>
    /// Queries the store only for maps that are still locked and have a purchase ID; the result is
    /// handled in IAB_QuaryItems.
    /// </summary>
    private void CheckPurshasedProduscts()
    {
        List<string> idsList = new List<string>();
        for(int i = 0; i < GameSettings.Instance.Scenes.Length; i++)
        {
            if(!GameSettings.Instance.Scenes[i].Unlocked && GameSettings.Instance.Scenes[i].UnlockPurchaseID != string.Empty)
            {
                idsList.Add(GameSettings.Instance.Scenes[i].UnlockPurchaseID);
            }
        }

        IABManager.Instance.QuaryInventory(idsList.ToArray(), (bool succes) =>
            {
                if (succes)
                {
                    IAB_QuaryItems();
                }
            });
    }

    private void IAB_QuaryItems()
    {
        // Loops over every product the IAB manager holds. A purchased product unlocks each scene
        // with a matching ID and refreshes its look; an unpurchased one copies the store price
        // onto the scene.
        foreach(var product in IABManager.Instance.ProductDates)
        {
            if (product.Purchased)
            {
                for (int i = 0; i < GameSettings.Instance.Scenes.Length; i++)
                {
                    if (product.ID == GameSettings.Instance.Scenes[i].UnlockPurchaseID)
                    {
                        GameSettings.Instance.UnlockScene(GameSettings.Instance.Scenes[i].Name);
                        mapsInstance.UpdateMaterials(i);
                    }
                }
            }
            else
            {
                for (int i = 0; i < GameSettings.Instance.Scenes.Length; i++)
                {
                    if (product.ID == GameSettings.Instance.Scenes[i].UnlockPurchaseID)
                    {
                        GameSettings.Instance.Scenes[i].SetPrice(product.Price);
                    }
                }
            }
        }
    }

    private void OnEnable()
    {
        if (mapsInstance != null)
        {
            // The callback is set on every enable and cleared on disable, so the hidden Maps
            // instance never calls into a closed menu.
            mapsInstance.OnSelectionChanged = OnSelectionChanged;
            mapsInstance.gameObject.SetActive(true);
        }

        if (GameSettings.Instance.InternetConnection)
        {
            CheckPurshasedProduscts();
        }
    }

    private void OnDisable()
    {
        if (mapsInstance != null)
        {
            mapsInstance.gameObject.SetActive(false);
            mapsInstance.OnSelectionChanged = null;
        }
    }

    /// <summary>
    /// Plays the swipe sound, rewires the button, redraws the details, and then records the index.
    /// </summary>
    private void OnSelectionChanged(int index)
    {
        SoundManager.Instance.PlaySoundGroup("buttonSwipe", -1, -1f, false);
        UpdateListeners(index);
        UpdateInfos(index);
        actualMapIndex = index;
    }

    /// <summary>
    /// Saves the selection, clears the random-map flag so the main menu preview drops the random
    /// tint, and returns to the previous menu.
    /// </summary>
    public void OnSelect(int index)
    {
        GameSettings.Instance.SelectedScene = index;
        GameSettings.Instance.PlayWRandomMap = false;
        GameSettings.Instance.Save();
        MenuController.Instance.Back();
    }

    /// <summary>
    /// Unlocks the map only when the store reports success, then turns the button into SELECT and
    /// refreshes the map's materials.
    /// </summary>
    public void OnBuy(int index)
    {
        IABManager.Instance.OnBuyItem(GameSettings.Instance.Scenes[index].UnlockPurchaseID, (bool succes) =>
            {
                if (succes)
                {
                    GameSettings.Instance.UnlockScene(index);
                    UserAnalytics.UnlockEvent(eUnlockType.buy, index, bus: false);
                    UpdateListeners(index);
                    mapsInstance.UpdateMaterials(index);
                    mapPuzzleText.text = string.Empty;
                }
            });
    }

    /// <summary>
    /// Removes all listeners before adding one, so a single click never fires both an older and a
    /// newer handler. Each lambda captures the index it was built for.
    /// </summary>
    private void UpdateListeners(int index)
    {
        if (GameSettings.Instance.Scenes[index].Unlocked)
        {
            selectBtn.onClick.RemoveAllListeners();
            selectBtn.onClick.AddListener(() =>
            {
                OnSelect(index);
            });
            selectBtnText.text = "SELECT";
        }
        else
        {
            selectBtn.onClick.RemoveAllListeners();
            selectBtn.onClick.AddListener(() =>
            {
                OnBuy(index);
            });
            selectBtnText.text = "BUY";
        }
    }

    private void UpdateInfos(int index)
    {
        mapName.text = GameSettings.Instance.Scenes[index].Name;
        mapDesc.text = GameSettings.Instance.Scenes[index].Decription;
        if (GameSettings.Instance.Scenes[index].Unlocked)
        {
            mapPuzzleText.gameObject.SetActive(false);
            mapPrice.gameObject.SetActive(false);
        }
        else
        {
            mapPuzzleText.gameObject.SetActive(true);
            mapPrice.gameObject.SetActive(true);

            // Shows puzzle progress for a locked map; for example, 3 of 10 pieces reads "3 / 10".
            mapPuzzleText.text = GameSettings.Instance.Scenes[index].actualPuzzlePiece.ToString() + " / " + GameSettings.Instance.Scenes[index].maxPuzzlePieces.ToString();
            mapPrice.text = GameSettings.Instance.Scenes[index].Price;
        }
    }

    void Update()
    {
        // The Escape key acts like the back button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }
}
