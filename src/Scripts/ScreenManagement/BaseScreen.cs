/*
 * A screen that, each time it is shown, turns its optional close button on or off to match
 * disableCloseButton; hiding is left to the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseScreen : UIScreen
{
    public Button closeButton;
    
    [HideInInspector]
    public bool disableCloseButton;
    
    public override void Show()
    {
        base.Show();
        
        if(closeButton != null)
        {
            if(disableCloseButton)
            {
                closeButton.gameObject.SetActive(false);
            }
            else
            {
                closeButton.gameObject.SetActive(true);
            }
        }
    }
    
    public override void Hide()
    {
        base.Hide();
    }
}
