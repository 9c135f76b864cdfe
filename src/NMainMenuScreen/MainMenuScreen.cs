/*
 * Starts the main theme and shows a syncing popup while remote game data loads, hiding it in the
 * completion callback. It also tags analytics with the signed-in account's user name. The button
 * handlers load the Build, Crafting or Codex scene, show the overall-wins leaderboard, or open the
 * store.
 */
using UnityEngine;

using NSceneLoader;
using NorraRel;
using AgoraGames.Hydra;
using static AgoraGames.Hydra.Client;
using AgoraGames.Hydra.Models;

namespace NMainMenuScreen
{
    public class MainMenuScreen : MonoBehaviour
    {

        private void Start()
        {
            MusicManager.Instance.playMusic(MusicManager.Themes.MAIN_THEME, true, 0.0f);
            BBPopUpManager.Instance.ShowLoading(LocalizationController.Instance().LocalizedString("LOC_KEY_Syncing"));
            GameDataManager.Instance().GetRemoteGamePlayData(CompletedDataLoad);

            // Reads MyAccount straight away, so an account must be signed in before this scene
            // starts.
            FlurryAnalytics.Instance().SetUserId(Client.Instance.MyAccount.Identity.UserName);

        }

        void CompletedDataLoad()
        {
            BBPopUpManager.Instance.HideLoading();
        }

        public void PlayButtonPress()
        {
            SceneLoader.Instance.LoadScene("Build");
        }

        public void CraftingButtonPress()
        {
            SceneLoader.Instance.LoadScene("Crafting");
        }

        public void CodexButtonPress()
        {
            SceneLoader.Instance.LoadScene("Codex");
        }

        public void LeaderboardButtonPress()
        {
            LeaderboardManager.Instance.ShowLeaderboard("overall-wins");
        }

        /// <summary>
        /// Shows the store.
        /// </summary>
        public void ShowStore()
        {
            FFIAPManager.Instance.ShowStore();
        }
    }

}
