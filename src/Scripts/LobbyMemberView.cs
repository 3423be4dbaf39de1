/*
 * Holds the UI references for one lobby member row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class LobbyMemberView : MonoBehaviour
{
    public TextMeshProUGUI PlayerName;
    public Button KickPlayer;
    public TextMeshProUGUI IsHostLabel;
}
