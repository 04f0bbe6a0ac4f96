using Protection;
using System;
using UnityEngine;
/// <summary>
/// Environment object that holds the metadata of
/// the scenes
/// </summary>
/// 
[System.Serializable]
public class GameSceneInfo {
    //The display name of the scene
    [SerializeField]
    private string mapName;
    //The unlock ID to unlock the environment
    [SerializeField]
    private string unlockPurchaseID;
    //The scene description
    [SerializeField]
    private string mapDescription;
    //Number of puzzle pieces to unlock this scene
    [SerializeField]
    internal ProtectedInt maxPuzzlePieces;
    //The driver that comes with the level. The scene unlocks automatically when progressing to level 10
    [SerializeField]
    internal string unlockedBus;
    //The environemt controller for the menu scene
    [AssetPath("t:prefab", "Assets/Resources", true)]
    [SerializeField]
    private string menuPrefab;
    //The scene
    [SerializeField]
    [AssetPath("t:Scene", "Assets/Scenes", true)]
    private string gameScene;

    [SerializeField]
    private string leaderboradID;

    //The actual number of unlocked puzzle pieces
    internal ProtectedInt actualPuzzlePiece;
    [SerializeField]
    private string price = "Unknown Price";

    /// <summary>
    /// The scene name
    /// </summary>
    public string Name
    {
        get
        {
            return mapName;
        }
    }
    /// <summary>
    /// Scenes description
    /// </summary>
    public string Decription
    {
        get
        {
            return mapDescription;
        }
    }
    /// <summary>
    /// ID to unlock this scene
    /// </summary>
    public string UnlockPurchaseID
    {
        get
        {
            return unlockPurchaseID;
        }
    }

    /// <summary>
    /// live wallpaper GO for the menu
    /// </summary>

    public string Preview
    {
        get
        {
            return menuPrefab;
        }
    }

    /// <summary>
    /// The scene
    /// </summary>
    public string Scene
    {
        get
        {
            return gameScene;
        }
    }

    /// <summary>
    /// The scene price
    /// </summary>
    public string Price
    {
        get
        {
            return price;
        }
    }

    /// <summary>
    /// The leaderboard ID of the scene
    /// </summary>
    public string LeaderboradID { get { return leaderboradID; } }

    /// <summary>
    /// Whether the scen is unlocked or nah
    /// </summary>
    public bool Unlocked
    {
        get
        {
            // A scene counts as unlocked once the collected pieces reach the required count, so a
            // required count of zero unlocks it from the start.
            return actualPuzzlePiece >= maxPuzzlePieces;
        }

    }
    /// <summary>
    /// reloads the puzzlepieces
    /// </summary>
    /// <param name="cloud"></param>
    public void Load(bool cloud = false)
    {
        // The key is built from the scene path, so moving or renaming the scene loses its saved
        // pieces; locally the default is zero pieces.
        actualPuzzlePiece = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("scene_" + gameScene)) : ProtectedPlayerPrefs.GetInt("scene_"+ gameScene, 0);
    }
    /// <summary>
    /// saves the puzzlepieces
    /// </summary>
    public void Save()
    {
        ProtectedPlayerPrefs.SetInt("scene_" + gameScene, actualPuzzlePiece);
        // Both local prefs and the cloud save get the same count under the same key.
        Cloudsave.Instance.AddDataToSave("scene_" + gameScene, actualPuzzlePiece.ToString());
    }


    public void SetPrice(string mPrice)
    {
        price = mPrice;
    }
}
