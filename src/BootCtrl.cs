using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BootCtrl : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LoadBattleScene());
    }

    /// <summary>
    /// Waits one frame so the other objects in this scene run their Start before the scene is
    /// replaced.
    /// </summary>
    IEnumerator LoadBattleScene() {
        yield return null;
        SceneManager.LoadScene("Battle");
    }
}
