using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Cloud save through the game services' saved game. GameSettings, VehicleInfo and GameSceneInfo
/// fill the key-to-string buffer on every Save, and GameSettings.Load(cloud: true) reads it back.
/// A plain singleton, so Instance is always there.
/// </summary>
public class Cloudsave
{
    private static readonly Cloudsave instance = new Cloudsave();
    public static Cloudsave Instance { get { return instance; } }

    /// <summary>
    /// Ticks of the last successful transfer each way; 0 when there was none. Kept in the saved
    /// prefs, so Options shows them after a restart too.
    /// </summary>
    public static long LastSaveToCloud
    {
        get { return long.Parse(PlayerPrefs.GetString("LastSaveToCloud", "0")); }
        set { PlayerPrefs.SetString("LastSaveToCloud", value.ToString()); }
    }
    public static long LastLoadFromCloud
    {
        get { return long.Parse(PlayerPrefs.GetString("LastLoadFromCloud", "0")); }
        set { PlayerPrefs.SetString("LastLoadFromCloud", value.ToString()); }
    }
    /// <summary>Set after a transfer so Options refreshes its labels once.</summary>
    public static bool updated;

    public Wait_popup waitPopup;

    private Dictionary<string, string> data = new Dictionary<string, string>();

    public void AddDataToSave(string key, string value)
    {
        data[key] = value;
    }

    /// <summary>Null for a key that the buffer does not hold.</summary>
    public string GetDataFromSave(string key)
    {
        string value;
        data.TryGetValue(key, out value);
        return value;
    }

    public void SaveToCloud()
    {
        if (!StartTransfer())
        {
            return;
        }
        // Saving fills the buffer, so the upload holds the current progress even when nothing
        // was saved yet in this start.
        GameSettings.Instance.Save();
        Prime31.PlayGameServices.saveGame(JsonSerializer.Serialize(data));
        LastSaveToCloud = DateTime.Now.Ticks;
        updated = true;
        ShowOutcome("Your progress is saved to the cloud.");
    }

    public void LoadFromCloud()
    {
        if (!StartTransfer())
        {
            return;
        }
        string saved = Prime31.PlayGameServices.loadGame();
        if (saved == null)
        {
            ShowOutcome("There is no saved game in the cloud yet.");
            return;
        }
        data = JsonSerializer.Deserialize<Dictionary<string, string>>(saved);
        GameSettings.Instance.Load(cloud: true);
        // Writes the loaded progress to the device as well.
        GameSettings.Instance.Save();
        LastLoadFromCloud = DateTime.Now.Ticks;
        updated = true;
        ShowOutcome("Your progress is loaded from the cloud.");
    }

    /// <summary>
    /// Opens the wait popup; without a connection or sign-in it says why and the transfer does
    /// not start.
    /// </summary>
    private bool StartTransfer()
    {
        MenuController.Instance.ShowPopup(waitPopup);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowOutcome("No internet connection.");
            return false;
        }
        if (!Gameservices.Instance.LogedIn())
        {
            ShowOutcome("Please log in to the game services first.");
            return false;
        }
        return true;
    }

    private void ShowOutcome(string message)
    {
        waitPopup.error_text.text = message;
        waitPopup.button.SetActive(true);
    }
}
