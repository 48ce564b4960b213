using UnityEngine;

/// <summary>
/// Status popup of the menus and the game; the last one woken is reachable through Instance.
/// </summary>
public class PopupStatus : PopupStatusNewUI
{
	public static PopupStatus Instance;

	void Awake ()
	{
		Instance = this;
	}

	public void ShowStatusWOCloseBtn (string text)
	{
		ShowStatusWOClose (text);
	}
}
