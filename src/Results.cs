/*
 * A results menu whose single action shows the "coin2x" rewarded video. On success it logs the
 * view and doubles both coins and pluscoins. It then shows them as "coins+pluscoins" and hides the
 * doubler.
 */
using UnityEngine;
using UnityEngine.UI;

public class Results : CMenu
{
    private static System.Action<bool> callback;
    public override void Activate(MenuSwitchHandler handler)
    {
        base.Activate(handler);
    }
    public void CoinDubleForVideo()
    {
        IronsourceManager.Instance.ShowRewardedVideo("coin2x",(bool succes)=>
        {
            if (succes)
            {
                UserAnalytics.VideoAdSeen(2);
                ScoreController.Instance.coins=ScoreController.Instance.coins*2;
                ScoreController.Instance.pluscoins*=2;
                IngameMenuController.Instance.SetSumCoinText(string.Concat(ScoreController.Instance.coins, "+", ScoreController.Instance.pluscoins));
                IngameMenuController.Instance.HideCoinDubler();
            }
        });
    }
}
