/*
 * Loads the level when the game starts. OnStart runs automatically at startup and creates the
 * single instance, and its constructor calls LoadLevel, which can also be called on its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using WaveShooter.Controller;

namespace WaveShooter
{
    public class GameManager
    {
        private static GameManager _instance; // Singleton class

        // ------------
        // Variables
        // ------------
        public ControllerMapping ControllerMapping;

        // ------------
        // Methods
        // ------------
        private GameManager()
        {
            LoadLevel();
        }

        [RuntimeInitializeOnLoadMethod]
        static void OnStart() // Is executed when game starts
        {
            _instance = new GameManager();
        }

        #region Game

        public static void LoadLevel()
        {
            SceneManager.LoadScene("Level");
            // Additive mode adds the GUI scene next to Level instead of replacing it.
            SceneManager.LoadScene("LevelGUI", LoadSceneMode.Additive);
        }

        #endregion
    }
}
