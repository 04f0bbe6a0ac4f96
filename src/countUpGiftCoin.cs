using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the gift box's "Coins" object: when the coins are shown, the claimed gift (mFreeCoin * 10,
/// the number Giftmenu displays) is credited, saved and shown on the coin text. This is the only
/// place where a claimed gift is credited.
/// </summary>
public class countUpGiftCoin : MonoBehaviour
{
    /// <summary>The claim button, handed over by Giftmenu.</summary>
    [HideInInspector]
    public Button giftBut;

    void OnEnable()
    {
        GameSettings.Instance.Coins += GameSettings.Instance.mFreeCoin * 10;
        GameSettings.Instance.Save();
        GameSettings.Instance.UpdateCoinText();
    }
}
