/*
 * Lets a keyboard key press the Button on the same GameObject, checked every frame, with the key
 * chosen by the SwitchButton value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonKeyBinder : MonoBehaviour 
{
	[SerializeField]
	public SwitchButton Button;

	private Button button;

	void Awake()
	{
		button = GetComponent<Button>();
	}

	public void Update()
	{
		if (CheckSwitchTrigger() || CheckPCTrigger())
		{
			Trigger();
		}
	}


	private bool CheckSwitchTrigger()
	{
		return false;
	}

	private bool CheckPCTrigger()
	{
		// B maps to Escape or Backspace; A, X, Y and Any map to either Enter key; other values
		// bind nothing.
		switch(Button)
		{
		case SwitchButton.B:
			return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace);
		case SwitchButton.Y:
		case SwitchButton.X:
		case SwitchButton.A:
		case SwitchButton.Any:
			return Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return);
		default:
			return false;
		}
	}

	private void Trigger()
	{
		// A hidden or non-interactable button ignores the key.
		if(button.IsActive() && button.IsInteractable())
		{
			button.onClick.Invoke();
		}
	}
}
