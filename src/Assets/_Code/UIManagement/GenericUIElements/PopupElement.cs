/*
 * A popup message that destroys its own object once more than 5 seconds have passed since Start,
 * or when forceHide is set. Set fills the texts through SheetManager references and hides the
 * content text when the content reference is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupElement : MonoBehaviour
{
    private float timeFired;

    public Text HeaderText;
    public Text ContentText;

    public bool forceHide;

    private void Start()
    {
        timeFired = Time.time;
    }

    private void Update()
    {
        if (Time.time - timeFired > 5.0f || forceHide)
        {
            // The flag is cleared right after Destroy, and the object is only removed at the end
            // of the frame.
            Destroy(gameObject);

            forceHide = false;
        }
    }

    public void Set(string header, string content, string insertedValue)
    {
        HeaderText.text = SheetManager.GetTextFromReference(header, insertedValue);
        ContentText.text = SheetManager.GetTextFromReference(content, insertedValue);

        ContentText.gameObject.SetActive(string.IsNullOrEmpty(content) == false);
    }

    public void Clear()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Setting forceHide here makes a popup destroy itself in the first Update after it is enabled
    /// again.
    /// </summary>
    private void OnDisable()
    {
        forceHide = true;
    }
}
