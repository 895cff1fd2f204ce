/*
 * Fills one leaderboard row with the rank, the score shown as a time, the name and the local
 * player marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreElement : MonoBehaviour
{
    [SerializeField]
    private Text rankText;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private GameObject playerIndicator;

    public void Set(ScoreData scoreData)
    {
        rankText.text = scoreData.Rank.ToString();

        Debug.Log(scoreData.Score);

        // The score is divided by 1000 before formatting, e.g. 83500 becomes 83.5 seconds.
        scoreText.text = Utils.SecondsToTimeString(scoreData.Score / 1000.0f);
        nameText.text = scoreData.Name;

        playerIndicator.SetActive(scoreData.IsPlayer);
    }
}
