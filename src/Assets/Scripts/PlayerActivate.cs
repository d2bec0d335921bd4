/*
 * Reloads the level and GUI scenes whenever the Fire button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WaveShooter
{
    public class PlayerActivate : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetButtonDown("Fire"))
            {
                GameManager.LoadLevel();
            }
        }
    }
}
