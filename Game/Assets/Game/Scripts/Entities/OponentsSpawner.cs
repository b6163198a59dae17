/*
 * Builds and runs arena levels. Level settings come from the LevelData components under a holder
 * transform, and levels past the last child get a copy of the last one. Each level places the
 * player and opponents on a ring, scatters bumpers, then plays a countdown before marking the game
 * live. Opponent deaths arrive through the static Oponent.Died event and are counted against the
 * level's required eliminations. StartNewLevel, LevelUp and LevelDown each clear the scene,
 * generate a level and start the countdown in that order, then raise LevelChanged. Init must run
 * before any opponent dies, because death handling reads the current level data.
 */
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
    public class OponentsSpawner : MonoSingleton<OponentsSpawner>
    {
        [SerializeField] GameObject _oponentPrefab = default;
        [SerializeField] GameObject _bumperPrefab = default;
        [SerializeField] TextAdapter _countdownText = default;
        [SerializeField] private LayerMask _gameComponentsMask = default;
        [SerializeField] private Transform _levelsHolder = default;
        [SerializeField] float _tinyOponentSize = 0.25f;
        [SerializeField] float _smallOponentSize = 0.5f;
        [SerializeField] float _normalOponentSize = 1f;
        [SerializeField] float _largeOponentSize = 1.5f;

        /// <summary>
        /// One-based level number; GenerateLevel subtracts one from it to pick a child of the
        /// levels holder.
        /// </summary>
        int _currentLevel = 1;
        public int CurrentLevel { get => _currentLevel; }

        LevelData[] _levels;
        LevelData _currentLevelData;
        /// <summary>
        /// Ring slot for the next opponent to be placed. Slot 0 belongs to the player, so
        /// GenerateLevel resets this to 1.
        /// </summary>
        int _oponentIndex = 0;
        float _oponentAngle;
        /// <summary>
        /// Counts deaths since the last GenerateLevel. The equality test in OnOponentDied means the
        /// level-up check starts once per level, not again for later deaths.
        /// </summary>
        int _oponentsKilled;

        public event Action<int> LevelCompleted;
        public event Action<int,int> LevelChanged;
        public event Action<int> LevelStart;
        public event Action<int> LevelProgression;
        public event Action Countdown;

        protected override void InternalInit()
        {
            // Oponent.Died is static, so the handler is removed in InternalOnDestroy; otherwise
            // the event would keep calling this destroyed instance.
            Oponent.Died += OnOponentDied;
        }

        protected override void InternalOnDestroy()
        {
            Oponent.Died -= OnOponentDied;
            LevelChanged = null;
            LevelCompleted = null;
            LevelProgression = null;
        }

        public void Init()
        {
            _levels = FindObjectsOfType<LevelData>();
            StartNewLevel();
        }

        /// <summary>
        /// The three string arguments are ignored; only the running death count matters.
        /// </summary>
        void OnOponentDied(string killerTag, string killerName, string opponentName)
        {
            _oponentsKilled++;
            if (_oponentsKilled == _currentLevelData.RequiredEliminations)
                StartCoroutine(DelayedTestForLevelUp());
        }

        /// <summary>
        /// Advances at once, with no delay and no check that the player is alive. It stores the new
        /// level through GameManager, so a later StartNewLevel resumes from it.
        /// </summary>
        public void LevelUp()
        {
            LevelCompleted.Invoke(_currentLevel);
            _currentLevel++;
            ClearPreviousLevel();
            GenerateLevel();
            StartCoroutine(ActivateCompetitors());
            FindObjectOfType<GameManager>().SetSavedLevel(_currentLevel);
            LevelChanged.SafeInvoke(_currentLevel, _currentLevelData.RequiredWins);
        }

        /// <summary>
        /// Same steps as LevelUp one level lower, without raising LevelCompleted.
        /// </summary>
        public void LevelDown()
        {
            _currentLevel--;
            ClearPreviousLevel();
            GenerateLevel();
            StartCoroutine(ActivateCompetitors());
            FindObjectOfType<GameManager>().SetSavedLevel(_currentLevel);
            LevelChanged.SafeInvoke(_currentLevel, _currentLevelData.RequiredWins);
        }

        /// <summary>
        /// Waits one real-time second, unaffected by Time.timeScale, so a player who dies right
        /// after the last opponent gets no completion.
        /// </summary>
        IEnumerator DelayedTestForLevelUp()
        {
            yield return new WaitForSecondsRealtime(1);
            if (Player.instance.IsDead)
                yield break;

            LevelCompleted.SafeInvoke(_currentLevel);
            _currentLevel++;

            StartNewLevel();
        }

        void StartNewLevel()
        {
            // The level number is always reloaded from GameManager.SavedLevel, so that saved value
            // decides which level is built.
            _currentLevel = GameManager.SavedLevel;

            // Stays false until ActivateCompetitors finishes its countdown.
            GameManager.GameIsLive = false;
            ClearPreviousLevel();
            GenerateLevel();
            StartCoroutine(ActivateCompetitors());

            LevelChanged.SafeInvoke(_currentLevel, _currentLevelData.RequiredWins);
        }

        /// <summary>
        /// Finds every Bumper and Oponent in the scene, not only those this spawner created, and
        /// destroys each one.
        /// </summary>
        void ClearPreviousLevel()
        {
            Bumper[] bumpers = FindObjectsOfType<Bumper>();

            foreach(var bump in bumpers)
                Destroy(bump.gameObject);

            Oponent[] oponents = FindObjectsOfType<Oponent>();

            foreach(var oponent in oponents)
                Destroy(oponent.gameObject);
        }

        /// <summary>
        /// Waits one second, or none when the current level equals the saved level. Unlike the
        /// other paths, it passes RequiredEliminations as the second LevelChanged argument.
        /// </summary>
        IEnumerator DelayedLevelGeneration()
        {
            float delaytime = 1;
            if (_currentLevel == GameManager.SavedLevel)
                delaytime = 0;
            yield return new WaitForSecondsRealtime(delaytime);
            GenerateLevel();
            StartCoroutine(ActivateCompetitors());
            LevelChanged.SafeInvoke(_currentLevel, _currentLevelData.RequiredEliminations);
        }

        /// <summary>
        /// Shows 3, 2 and 1 at 0.6 s intervals in real time. The game goes live 2.4 s after the
        /// call, "Bump!" shows for 0.6 s, and the text hides at 3.0 s. Each of the three numbers
        /// raises Countdown; "Bump!" does not.
        /// </summary>
        IEnumerator ActivateCompetitors()
        {
            yield return new WaitForSecondsRealtime(0.6f);

            _countdownText.gameObject.SetActive(true);
            Countdown.SafeInvoke();
            _countdownText.text = "3";
            GenericAnimations.ScaleBump(_countdownText.gameObject,1.2f,0.4f);
            yield return new WaitForSecondsRealtime(0.6f);

            Countdown.SafeInvoke();
            _countdownText.text = "2";
            GenericAnimations.ScaleBump(_countdownText.gameObject, 1.2f, 0.4f);
            yield return new WaitForSecondsRealtime(0.6f);

            Countdown.SafeInvoke();
            _countdownText.text = "1";
            GenericAnimations.ScaleBump(_countdownText.gameObject, 1.2f, 0.4f);
            yield return new WaitForSecondsRealtime(0.6f);

            GameManager.GameIsLive = true;
            LevelStart.SafeInvoke(_currentLevelData.NormalOponents + 1);

            _countdownText.text = "Bump!";
            GenericAnimations.ScaleBump(_countdownText.gameObject, 1.2f, 0.4f);
            yield return new WaitForSecondsRealtime(0.6f);

            _countdownText.gameObject.SetActive(false);
        }

        public int GetCurrentArenaWinsRequirement()
        {
            return _currentLevelData.RequiredWins;
        }

        /// <summary>
        /// Clamps to the last child. With 5 children, level 8 gives Min(5, 8) - 1 = 4, the fifth
        /// child.
        /// </summary>
        public int GetLevelWinsRequirement(int level)
        {
            return _levelsHolder.GetChild(Mathf.Min(_levelsHolder.childCount,level)-1).GetComponent<LevelData>().RequiredWins;
        }

        public int GetAvgOponentsUpgradeLevel()
        {
            return _currentLevelData.AvgOponentsUpgradeLevel;
        }

        #region Level Generation

        void GenerateLevel()
        {
            // This fresh instance is only kept in the else branch, where it is filled from JSON.
            // In the if branch the authored component is used directly.
            _currentLevelData = new LevelData();

            if (_currentLevel <= _levelsHolder.childCount)
            {
                _currentLevelData = _levelsHolder.GetChild(CurrentLevel - 1).GetComponent<LevelData>();
            }
            else
            {
                // Copies the last level's serialized fields into the fresh instance through JSON,
                // so the clipping and difficulty changes below leave the authored last level
                // untouched.
                JsonUtility.FromJsonOverwrite(
                    JsonUtility.ToJson(_levelsHolder.GetChild(_levelsHolder.childCount - 1).GetComponent<LevelData>()), _currentLevelData);

                // Arena colors cycle through the authored levels. With 5 children, level 7 uses (7
                // - 1) % 5 = 1, the second child's color.
                _currentLevelData.ArenaColor = _levelsHolder.GetChild((CurrentLevel-1) % _levelsHolder.childCount).GetComponent<LevelData>().ArenaColor;

                ClipOponentsAmountBySizes();

                _currentLevelData.OponentsDifficulty = 1;
            }

            SetStage(_currentLevelData.ArenaColor);

            // The leading 1 counts the player, so the ring is divided among all competitors.
            int total = 1 + _currentLevelData.TinyOponents +
                                          _currentLevelData.SmallOponents +
                                          _currentLevelData.NormalOponents +
                                          _currentLevelData.LargeOponents;
            _oponentIndex = 1;
            _oponentsKilled = 0;
            

            // The player sits at 80% of the stage size on the back axis, turned toward the point
            // mirrored through the origin, which is across the center.
            Player.instance.transform.position = Stage.StageSize * 0.8f * Vector3.back;
            Player.instance.transform.LookAt(-Player.instance.transform.position);

            // Every opponent must be eliminated; the player is not counted.
            _currentLevelData.RequiredEliminations = total - 1;
            CreateOponents(_currentLevelData.TinyOponents,total,_tinyOponentSize);
            CreateOponents(_currentLevelData.SmallOponents,total,_smallOponentSize);
            CreateOponents(_currentLevelData.NormalOponents,total,_normalOponentSize);
            CreateOponents(_currentLevelData.LargeOponents,total,_largeOponentSize);

            CreateBumpers(_currentLevelData.Bumpers);
        }

        /// <summary>
        /// Weighs each opponent count by its size, adds the player's z scale, and scales all counts
        /// down together when the sum reaches 9.5. For example, 4 normal and 4 large plus a player
        /// of scale 1 give 4 + 6 + 1 = 11. The factor is 9.5 / 11 ≈ 0.864, so both counts round
        /// from 3.45 to 3.
        /// </summary>
        void ClipOponentsAmountBySizes()
        {
            float amount = _currentLevelData.TinyOponents * _tinyOponentSize +
                           _currentLevelData.SmallOponents * _smallOponentSize +
                           _currentLevelData.NormalOponents * _normalOponentSize +
                           _currentLevelData.LargeOponents * _largeOponentSize + Player.instance.transform.localScale.z;

            float maxArea = 9.5f;
            if (amount < maxArea)//stage area
                return;//no overflow

            float factor = maxArea / amount;
            _currentLevelData.TinyOponents = Mathf.RoundToInt(_currentLevelData.TinyOponents * factor);
            _currentLevelData.SmallOponents = Mathf.RoundToInt(_currentLevelData.SmallOponents * factor);
            _currentLevelData.NormalOponents = Mathf.RoundToInt(_currentLevelData.NormalOponents * factor);
            _currentLevelData.LargeOponents = Mathf.RoundToInt(_currentLevelData.LargeOponents * factor);
        }

        void SetStage(Color color)
        {
            if (_currentLevelData.IsIcy)
                Stage.instance.SetStage(Stage.StageTypes.Icy, _currentLevelData.ArenaSize, color);
            else
                Stage.instance.SetStage(Stage.StageTypes.Normal, _currentLevelData.ArenaSize, color);
        }

        /// <summary>
        /// Each opponent takes the next ring slot at 360 / total degrees per step. With total 5,
        /// slots 1 to 4 sit at 72°, 144°, 216° and 288°, and the player holds 0°. Sizes are called
        /// in tiny-to-large order, so the slots follow that order.
        /// </summary>
        void CreateOponents(int amount, int total, float size)
        {
            if (amount == 0)
                return;

            for (int i = 0; i < amount; i++)
            {
                Oponent oponent = Instantiate(_oponentPrefab, transform).GetComponent<Oponent>();

                Quaternion rotation = Quaternion.Euler(0, (360f / total) * _oponentIndex, 0);

                oponent.transform.position =  rotation * (Stage.StageSize * 0.8f * Vector3.back);
                oponent.transform.LookAt(-oponent.transform.position);

                float diff = _currentLevelData.OponentsDifficulty;

                // Each opponent gets a difficulty within ±15% of the level value; a value of 1
                // gives a range of 0.85 to 1.15.
                oponent.SetDifficulty(UnityEngine.Random.Range(diff * 0.85f, diff * 1.15f));

                oponent.SetSize(size);

                _oponentIndex++;
            }            
        }

        /// <summary>
        /// Vector3.zero means no spot was found, so that bumper is skipped and fewer than the
        /// requested amount may appear.
        /// </summary>
        void CreateBumpers(int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                var position = FindNonOverlappingPos();

                if(position != Vector3.zero)
                {                
                    var b = Instantiate(_bumperPrefab, transform);
                    b.transform.position = position;
                }                
            }
        }

        /// <summary>
        /// Draws random points within StageSize of the origin, flattened to y = 0. A point is
        /// rejected while any collider on the mask lies within radius 5 of it. On the 200th draw
        /// the loop gives up and returns Vector3.zero, which CreateBumpers treats as a failure.
        /// </summary>
        Vector3 FindNonOverlappingPos()
        {
            Vector3 pos = Vector3.zero;

            int whileCount = 0;
            do
            {
                pos = UnityEngine.Random.insideUnitSphere * Stage.StageSize;
                pos.y = 0;


                whileCount++;

                if (whileCount > 199)
                {
                    print("Too many bumpers in this level");
                    pos = Vector3.zero;
                    break;
                }

            } while (Physics.OverlapSphere(pos, 5, _gameComponentsMask).Length > 0);
           
            return pos;
        }
        #endregion
    }
}
