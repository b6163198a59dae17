using System.Collections;
using Assets.Game.Scripts.Entities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Game.Scripts.Logic
{
    public class GameManager : MonoBehaviour
    {
        public static bool GameIsLive;

        public static int SavedLevel => PlayerProgression.GetPlayerProgress().Arena;

        /// <summary>
        /// Seconds between the player's death and the reload of the Game scene.
        /// </summary>
        [SerializeField] private float _restartDelay = 1.5f;

        private void Start()
        {
            OponentsSpawner.instance.LevelCompleted += OnLevelCompleted;
            OponentsSpawner.instance.LevelChanged += OnLevelChanged;
            Player.Died += OnPlayerDied;
            UpgradesPanel.PlayerNameSet += OnPlayerNameSet;

            var savedName = PlayerProgression.GetPlayerProgress().Name;
            if (!string.IsNullOrEmpty(savedName))
            {
                Player.instance.PlayerName.UpdateName(savedName);
            }

            OponentsSpawner.instance.Init();
        }

        public void SetSavedLevel(int level)
        {
            PlayerProgression.GetPlayerProgress().Arena = level;
            PlayerProgression.SaveCachedPlayerProgress();
        }

        private void OnLevelCompleted(int level)
        {
            SetSavedLevel(level + 1);
            AnalyticsManager.SendLevelUpEvent(level + 1);
        }

        private void OnLevelChanged(int level, int requirement)
        {
            PlayerName.NewMatch();
        }

        private void OnPlayerDied()
        {
            GameIsLive = false;
            StartCoroutine(RestartGame());
        }

        private IEnumerator RestartGame()
        {
            yield return new WaitForSeconds(_restartDelay);
            SceneManager.LoadScene(SceneConsts.Game);
        }

        private void OnPlayerNameSet(string name)
        {
            PlayerProgression.GetPlayerProgress().Name = name;
            PlayerProgression.SaveCachedPlayerProgress();
            Player.instance.PlayerName.UpdateName(name);
        }

        private void OnDestroy()
        {
            // The spawner may be destroyed first when the scene unloads.
            if (OponentsSpawner.instance != null)
            {
                OponentsSpawner.instance.LevelCompleted -= OnLevelCompleted;
                OponentsSpawner.instance.LevelChanged -= OnLevelChanged;
            }

            Player.Died -= OnPlayerDied;
            UpgradesPanel.PlayerNameSet -= OnPlayerNameSet;
        }
    }
}
