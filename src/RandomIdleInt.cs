using UnityEngine;

/// <summary>
/// On the gift box: opens it and ends the coins' flight. Expects a child named "Coins" with an
/// Animator.
/// </summary>
public class RandomIdleInt : MonoBehaviour
{
    private Animator boxAnimator;
    private GameObject coins;

    void Awake()
    {
        boxAnimator = GetComponent<Animator>();
        coins = transform.FindChild("Coins").gameObject;
    }

    public void PlayGiftPop()
    {
        boxAnimator.SetTrigger("pop");
        coins.SetActive(true);
    }

    /// <summary>
    /// Giftmenu closes once this state has played through.
    /// </summary>
    public void CoinFlewUpEnd()
    {
        coins.GetComponent<Animator>().Play("GiftBox_Coin_FlewUp_End");
    }
}
