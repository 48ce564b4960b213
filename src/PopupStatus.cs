using UnityEngine;

/// <summary>
/// Status popup of the menus and the game. As in MenuOurAds, Instance is set in the constructor,
/// so the popup is reachable before it is first shown.
/// </summary>
public class PopupStatus : PopupStatusNewUI
{
	public static PopupStatus Instance;

	public PopupStatus ()
	{
		Instance = this;
	}

	public void ShowStatusWOCloseBtn (string text)
	{
		ShowStatusWOClose (text);
	}
}
