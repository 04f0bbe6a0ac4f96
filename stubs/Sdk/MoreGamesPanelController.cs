// Stand-in for the publisher's "more games" panel plug-in: Show() records and prints that the
// panel opened; no panel or web content exists here.
using UnityEngine;

namespace ZalderexMoreGames
{
    public class MoreGamesPanelController : MonoBehaviour
    {
        private static MoreGamesPanelController instance;

        /// <summary>How often the panel was opened.</summary>
        public int TimesShown;

        /// <summary>Made on first use and kept across scenes, as the plug-in's own object is.</summary>
        public static MoreGamesPanelController Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("MoreGamesPanel");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MoreGamesPanelController>();
                }
                return instance;
            }
        }

        public void Show()
        {
            TimesShown++;
            Debug.Log("[more games] panel opened");
        }
    }
}
