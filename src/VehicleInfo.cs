using System;
using UnityEngine;
/// <summary>
/// Vehicle object that holds the metadata of
/// the drivers
/// </summary>
[System.Serializable]
public class VehicleInfo {
    //The display name of the driver
    [SerializeField]
    private string vehicleName;
    //The description of the driver
    [SerializeField]
    private string vehicleDescription;
    //The unlock type of the driver
    [SerializeField]
    private BusLockType lockType;
    //The unlock ID of the driver
    [SerializeField]
    private string unlockPurchaseID;
    //The level number the driver uncoks
    [SerializeField]
    private int stageUnlockNumber;
    //The policepoints to unlock the driver
    [SerializeField]
    private int levelUnlockNumber;
    //The bus controller for the menu scene
    [SerializeField]
    [AssetPath("t:prefab", "Assets/Resources", true)]
    private string menuPrefab;
    //The bus controller for the game scene
    [SerializeField]
    [AssetPath("t:prefab", "Assets/Resources", true)]
    private string gamePrefab;
    //range of passenger on the bus
    [Range(1,50)]
    public int spotNum = 10;


    //The unlocked state of the driver
    internal bool unlocked;
    [SerializeField]
    private string price = "Unknown Price";
    [Range(1,10)][SerializeField]
    private int rarity=1;
    //There is no prefab or scene attached to bus info since this is dynamically loaded

    /// <summary>
    /// The 3D gameobject of the driver that is used in the menu
    /// </summary>
    public string GamePrefabPath
    {
        get
        {
            return gamePrefab;
        }
    }
    /// <summary>
    /// The UI gameobject of the driver
    /// </summary>
    public string MenuPrefabPath
    {
        get
        {
            return menuPrefab;
        }
    }

   
    /// <summary>
    /// the name of the bus
    /// </summary>
    public string VehicleName
    {
        get
        {
            return vehicleName;
        }
    }
    /// <summary>
    /// the description of the bus
    /// </summary>
    public string VehicleDescription
    {
        get
        {
            return vehicleDescription;
        }
    }
    /// <summary>
    /// the lok type of the bus
    /// </summary>
    public BusLockType LockType
    {
        get
        {
            return lockType;
        }
    }
    /// <summary>
    /// the ID to unlock the bus
    /// </summary>
    public string UnlockPurchaseID
    {
        get
        {
            return unlockPurchaseID;
        }
    }
   
    /// <summary>
    /// whether the bus is unlocked or nah
    /// </summary>
    public bool Unlocked
    {
        get
        {
            return unlocked;
        }
    }

    /// <summary>
    /// the the bus price text
    /// </summary>
    public string Price
    {
        get
        {
            return price;
        }
    }
    /// <summary>
    /// The level number that unlocks the bus
    /// </summary>
    public int StageUnlockNumber
    {
        get
        {
            return stageUnlockNumber;
        }
    }
    /// <summary>
    /// The policeponts that unlocks the bus
    /// </summary>
    public int LevelUnlockNumber
    {
        get
        {
            return levelUnlockNumber;
        }
    }
    /// <summary>
    /// The seat number in the bus
    /// </summary>
    public int SpotNum
    {
        get
        {
            return spotNum;
        }
    }
    
    /// <summary>
    /// rarity of the bus
    /// </summary>
    public int Rarity
    {
        get
        {
            return rarity;
        }
    }

  

    /// <summary>
    /// Load the state of this object
    /// </summary>
    /// <param name="cloud"></param>
    public void Load(bool cloud = false)
    {
        // Free buses are always unlocked; otherwise the state comes from the cloud save when cloud
        // is true, else from protected prefs with false as the default.
        unlocked = lockType == BusLockType.Free ? true : cloud ? Convert.ToBoolean(Cloudsave.Instance.GetDataFromSave("bus_" + vehicleName)) : Protection.ProtectedPlayerPrefs.GetBool("bus_" + vehicleName, false);
    }
    /// <summary>
    /// Save the state of this object
    /// </summary>
    public void Save()
    {
        // Free buses are not written to local prefs, but their state is still added to the cloud
        // save.
        if (lockType != BusLockType.Free)
        {
            // The key is built from the display name, so renaming a bus loses its saved unlock
            // state.
            Protection.ProtectedPlayerPrefs.SetBool("bus_" + vehicleName, unlocked);
        }
        Cloudsave.Instance.AddDataToSave("bus_" + vehicleName, unlocked.ToString());
    }

    //The purchasing script requires this method
    public void SetPrice(string mPrice)
    {
        price = mPrice;
    }
}
