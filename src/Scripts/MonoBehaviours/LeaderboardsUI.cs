/*
 * Shows leaderboard scores in a list built from pooled copies of a template element, switching
 * between a loading view and the scroll list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class LeaderboardsUI : MonoBehaviour
{
    [SerializeField]
    private ScoreElement scoreElementTemplate;
    [SerializeField]
    private GameObject scrollArea;
    [SerializeField]
    private GameObject loadingArea;

    private PooledList<ScoreElement> scoreElements;

    public void SetLoading()
    {
        loadingArea.SetActive(true);
        scrollArea.SetActive(false);
    }

    public void Set(IList<ScoreData> scores)
    {
        Initialize();

        Debug.Log("LeaderboardsUI Set");

        // A null list leaves the loading view up.
        if(scores != null)
        {
            // The pool is resized to the score count and elements are paired with scores by
            // position.
            scoreElements.SetCount(scores.Count);
            int i = 0;
            foreach(var element in scoreElements)
            {
                Debug.Log("Adding " + scores[i].Name);
                element.Set(scores[i]);
                i++;
            }
            loadingArea.SetActive(false);
            scrollArea.SetActive(true);
        }
    }

    public void OnButton_OpenNativeUI()
    {
        Social.ShowLeaderboardUI();
    }

    private void Initialize()
    {
        // Built on first use, with copies placed under the template's own parent.
        if(scoreElements == null)
            scoreElements = new PooledList<ScoreElement>(scoreElementTemplate, scoreElementTemplate.transform.parent);
    }
}
