/*
 * Initializes Unity Services, signs in anonymously and fetches the player name, then loads the
 * next scene in build order; each step awaits the one before.
 */
using System;
using Unity.Services.Authentication;
using Unity.Services.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AuthenticationManager : MonoBehaviour
{
    // Start is called before the first frame update
    async void Start()
    {
        await UnityServices.InitializeAsync();
        await AuthenticationService.Instance.SignInAnonymouslyAsync();
        await AuthenticationService.Instance.GetPlayerNameAsync();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex +1);
    }
}
