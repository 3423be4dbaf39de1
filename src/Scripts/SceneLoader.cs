/*
 * Sends everyone back to the MainMenu scene through Netcode; calls on peers that are not the
 * server do nothing.
 */
using Unity.Netcode;
using UnityEngine;

public class SceneLoader : MonoBehaviour
{

    public void GoMainMenu()
    {
        if(NetworkManager.Singleton.IsServer)
        {
            NetworkManager.Singleton.SceneManager.LoadScene("MainMenu", UnityEngine.SceneManagement.LoadSceneMode.Single);
        }
    }
}
