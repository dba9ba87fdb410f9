/*
 * On start, requests the ads and online manager instances, then loads Scene1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EmptyStart : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Both requests run before LoadScene below.
        AdsManager a = BaseGameManager<AdsManager>.GetInstance();
        OnlineManager o = BaseGameManager<OnlineManager>.GetInstance();
        SceneManager.LoadScene("Scene1");
    }

}
