/*
 * A bus garage menu that spawns a Garage from a prefab in Awake and keeps it hidden. It shows the
 * garage and takes its selection callback only while the menu is enabled. For each selected index
 * it fills the name, description, seat count and unlock text. It then makes the single button
 * Select, Buy or hidden. When online it asks IABManager about the purchase IDs of locked buses.
 * Purchased ones get unlocked and the garage materials refreshed; the rest get their store price.
 * Buying also goes through IABManager, and selecting saves the index and goes back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuVehicleSelection : CMenu
{
    [SerializeField]
    Garage garagePrefab;
    Garage garageInstance;

    [SerializeField]
    Text vehicleName;
    [SerializeField]
    Text vehicleDesc;
    [SerializeField]
    Text vehiclePrize;
    [SerializeField]
    Button selectBtn;
    Text selectBtnText;

    /// <summary>
    /// This is static and is written on every selection change, so other code can read the last bus
    /// shown here.
    /// </summary>
    public static int actualBusIndex;

    [SerializeField]
    Text passengers;
    [SerializeField]
    Text conspicuous;
    [SerializeField]
    Text durability;

    protected override void Awake()
    {
        base.Awake();
        var newObject=Instantiate(garagePrefab.gameObject, Vector3.zero, Quaternion.identity);
        garageInstance=newObject.GetComponent<Garage>();
        selectBtnText=selectBtn.GetComponentInChildren<Text>();
        newObject.SetActive(false);
    }

    /// <summary>
    /// Only buses that are still locked and have a non-empty purchase ID are queried. With none, an
    /// empty array is still sent. Results are applied only when the query reports success.
    /// </summary>
    void CheckPurshasedProduscts()
    {
        List<string> productIDs=new List<string>();
        for (int i=0; i<GameSettings.Instance.Buses.Length; i++)
        {
            if (!GameSettings.Instance.Buses[i].Unlocked&&GameSettings.Instance.Buses[i].UnlockPurchaseID!=string.Empty)
            {
                productIDs.Add(GameSettings.Instance.Buses[i].UnlockPurchaseID);
            }
        }
        IABManager.Instance.QuaryInventory(productIDs.ToArray(), (bool succes) =>
        { if (succes) IAB_QuaryItems(); });
    }
    void IAB_QuaryItems()
    {
        // Products are matched to buses by purchase ID, so every bus sharing an ID is updated.
        foreach (var product in IABManager.Instance.ProductDates)
        {
            if (product.Purchased)
            {
                for (int i=0; i<GameSettings.Instance.Buses.Length; i++)
                {
                    if (product.ID==GameSettings.Instance.Buses[i].UnlockPurchaseID)
                    {
                        GameSettings.Instance.UnlockBus(GameSettings.Instance.Buses[i].VehicleName);
                        garageInstance.UpdateMaterials(i);
                    }
                }
            }
            else
            {
                for (int i=0; i<GameSettings.Instance.Buses.Length; i++)
                {
                    if (product.ID==GameSettings.Instance.Buses[i].UnlockPurchaseID)
                    {
                        // The stored price string is what UpdateInfos appends as "or Get it for".
                        GameSettings.Instance.Buses[i].SetPrice(product.Price);
                    }
                }
            }
        }
    }
    void OnEnable()
    {
        if (garageInstance!=null)
        {
            // The callback is hooked on every enable and cleared in OnDisable, so the garage
            // reports to this menu only while it is open.
            garageInstance.OnSelectionChanged=OnSelectionChanged;
            garageInstance.gameObject.SetActive(true);
        }
        if (GameSettings.Instance.InternetConnection)
        {
            CheckPurshasedProduscts();
        }
    }

    void OnDisable()
    {
        if (garageInstance!=null)
        {
            garageInstance.gameObject.SetActive(false);
            garageInstance.OnSelectionChanged=null;
        }
    }
    /// <summary>
    /// An unlocked bus gets SELECT. A locked bus whose lock type is neither Map nor the enum
    /// default gets BUY. Any other bus hides the button. Listeners are cleared before adding, so a
    /// click runs only the action for the index shown now.
    /// </summary>
    void OnSelectionChanged(int index)
    {
        SoundManager.Instance.PlaySoundGroup("buttonSwipe");
        if (GameSettings.Instance.Buses[index].Unlocked)
        {
            selectBtn.gameObject.SetActive(true);
            selectBtn.onClick.RemoveAllListeners();
            selectBtn.onClick.AddListener(()=>
            { OnSelect(index); });
            selectBtnText.text="SELECT";
        }
        else if (GameSettings.Instance.Buses[index].LockType!=BusLockType.Map&&GameSettings.Instance.Buses[index].LockType!=default(BusLockType))
        {
            selectBtn.gameObject.SetActive(true);
            selectBtn.onClick.RemoveAllListeners();
            selectBtn.onClick.AddListener(()=>
            { OnBuy(index); });
            selectBtnText.text="BUY";
        }
        else
        {
            selectBtn.gameObject.SetActive(false);
        }
        UpdateInfos(index);
        actualBusIndex=index;
    }
    /// <summary>
    /// Selecting a bus also turns off random-bus play and saves the settings before leaving the
    /// menu.
    /// </summary>
    public void OnSelect(int index)
    {
        GameSettings.Instance.SelectedBus=index;
        GameSettings.Instance.PlayWRandomBus=false;
        GameSettings.Instance.Save();
        MenuController.Instance.Back();
    }

    /// <summary>
    /// On success it calls OnSelectionChanged again, which turns the button into SELECT, refreshes
    /// the texts and plays the swipe sound once more.
    /// </summary>
    public void OnBuy(int index)
    {
        IABManager.Instance.OnBuyItem(GameSettings.Instance.GetBus(index).UnlockPurchaseID, (bool succes) =>
        {
            if (succes)
            {
                GameSettings.Instance.UnlockBus(index);
                UserAnalytics.UnlockEvent(eUnlockType.buy, index);
                OnSelectionChanged(index);
                garageInstance.UpdateMaterials(index);
            }
        });
    }
    /// <summary>
    /// The price text is empty for unlocked buses. Otherwise it depends on the lock type, and "or
    /// Get it for" is added only when Price is non-empty. For example, a Level lock with
    /// LevelUnlockNumber 5 and Price "$0.99" gives "Reach level 5 or Get it for $0.99". Any lock
    /// type not listed falls to the last branch, which shows Rarity as the level.
    /// </summary>
    private void UpdateInfos(int index)
    {
        VehicleInfo vehInfo=GameSettings.Instance.Buses[index];
        vehicleName.text=vehInfo.VehicleName;
        vehicleDesc.text=vehInfo.VehicleDescription;
        passengers.text=vehInfo.SpotNum.ToString();
        if (vehInfo.Unlocked)
        {
            vehiclePrize.text=string.Empty;
        }
        else
        {
            if (vehInfo.LockType==BusLockType.Map)
            {
                vehiclePrize.text=string.Format("Unlock {0} map to get this bus", GameSettings.Instance.GetMapnameForBusUnlock(vehInfo.VehicleName));
            }
            else if (vehInfo.LockType==BusLockType.Level)
            {
                vehiclePrize.text=vehInfo.Price!=string.Empty? "Reach level "+vehInfo.LevelUnlockNumber+" or Get it for "+vehInfo.Price:"Reach level "+vehInfo.LevelUnlockNumber;
            }
            else if (vehInfo.LockType==BusLockType.Stage)
            {
                vehiclePrize.text=vehInfo.Price!=string.Empty? "Reach stage "+vehInfo.StageUnlockNumber+" or Get it for "+vehInfo.Price:"Reach stage "+vehInfo.StageUnlockNumber;
            }
            else if (vehInfo.LockType==BusLockType.StageOrlevel)
            {
                vehiclePrize.text=
                    vehInfo.Price!=string.Empty? "Reach stage "+vehInfo.StageUnlockNumber+" or level "+vehInfo.LevelUnlockNumber+" or Get it for "+vehInfo.Price
                            :"Reach stage "+vehInfo.StageUnlockNumber+" or level "+vehInfo.LevelUnlockNumber;
            }
            else
            {
                vehiclePrize.text=vehInfo.Price!=string.Empty? "Reach level "+vehInfo.Rarity+" to get the chance to win this bus or Get it for "+vehInfo.Price:"Reach level "+vehInfo.Rarity+" to get the chance to win this bus";
            }
        }
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }

}
