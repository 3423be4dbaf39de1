/*
 * Rebuilds the lobby member list from the assigned lobby: each Refresh destroys the earlier rows
 * and creates one LobbyMemberView per player. A kick button raises OnKickPlayer with that player's
 * id for a listener to act on.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;
using UnityEngine;

public class LobbyMembersView : MonoBehaviour
{
    [SerializeField] private LobbyMemberView LobbyMember;
    
    List<LobbyMemberView> lobbyMemberViews = new List<LobbyMemberView>();

    public Lobby lobby;

    public Action<string> OnKickPlayer;

    public void Refresh()
    {
        lobbyMemberViews.ForEach(item => Destroy(item.gameObject));
        lobbyMemberViews.Clear();

        foreach (Player player in lobby.Players)
        {
            // Shows the stored playerName, or the player id when no name was stored.
            string name = "";
            if(player.Data.ContainsKey("playerName"))
            {
                name = player.Data["playerName"].Value;
            }
            else
            {
                name = player.Id;
            }

            LobbyMemberView memberView = Instantiate(LobbyMember, transform);
            lobbyMemberViews.Add(memberView);
            memberView.PlayerName.text = name;
            // The kick button works only for the host looking at another player, and the host's
            // own row is labelled Host.
            memberView.KickPlayer.interactable = AuthenticationService.Instance.PlayerId == lobby.HostId && lobby.HostId != player.Id;
            memberView.IsHostLabel.text = lobby.HostId == player.Id ? "Host" : "";
            memberView.KickPlayer.onClick.AddListener(() =>
            {
                OnKickPlayer?.Invoke(player.Id);
            });
        }
    }
}
