/*
 * Play button handler that loads the battle scene by name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HomeCtrl : MonoBehaviour
{
    public void OnClickPlay() {
        SceneManager.LoadScene("Battle");
    }
}
