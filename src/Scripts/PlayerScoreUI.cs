using TMPro;
using UnityEngine;

public class PlayerScoreUI : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI PlayerName;
    [SerializeField] private TextMeshProUGUI PlayerKills;
    [SerializeField] private TextMeshProUGUI PlayerDeaths;

    public void UpdateVisuals(PlayerScore playerScoreUI)
    {
        PlayerName.text = playerScoreUI.playerName.ToString();
        PlayerKills.text = playerScoreUI.playerKills.ToString();
        PlayerDeaths.text = playerScoreUI.playerDeaths.ToString();
    }
}
