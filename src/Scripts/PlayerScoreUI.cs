/*
 * Shows one PlayerScore in three text fields: the fixed-size name as a string, then kills and
 * deaths as numbers.
 */
using TMPro;
using UnityEngine;

public class PlayerScoreUI : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI PlayerName;
    [SerializeField] private TextMeshProUGUI PlayerKills;
    [SerializeField] private TextMeshProUGUI PlayerDeaths;

    public void UpdateVisuals(PlayerScore playerScore)
    {
        PlayerName.text = playerScore.playerName.ToString();
        PlayerKills.text = playerScore.playerKills.ToString();
        PlayerDeaths.text = playerScore.playerDeaths.ToString();
    }
}
