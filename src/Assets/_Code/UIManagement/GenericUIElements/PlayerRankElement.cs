/*
 * Shows the player's rank, or "-" until a rank is known. Each time the object is enabled, the next
 * Update sends one rank request, and the callback writes the rank.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;


public class PlayerRankElement : MonoBehaviour
{
    [SerializeField]
    private Text rankValueText;

    private bool updateRank;

    private void Awake()
    {
        rankValueText.text = "-";
    }

    private void OnEnable()
    {
        updateRank = true;
    }

    private void Update()
    {
        UpdateRank();
    }

    private void UpdateRank()
    {
        // The flag limits each enable to one request instead of one per frame.
        if (updateRank)
        {
            SingletonBehaviour<RankedManager>.Instance.GetPlayerRank(Set);
            updateRank = false;
        }
    }

    /// <summary>
    /// A null score or a negative rank leaves the previous text, which is "-" until a valid rank
    /// has arrived.
    /// </summary>
    public void Set(IScore score)
    {
        if (score != null)
        {
            if (score.rank >= 0)
            {
                rankValueText.text = score.rank.ToString();
            }
        }
    }
}
