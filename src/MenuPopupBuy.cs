/*
 * Prompt that offers to open the shop for gold, hearts or gems, as set by type. Back returns to
 * main, or to lets_run during an unfinished game when main is not set. Shop hides main and opens
 * the matching shop page.
 */
using UnityEngine;

public class MenuPopupBuy:MonoBehaviour
{
    public enum TYPE
    {
        POP_GOLD,
        POP_HEART,
        POP_GEM
    }

    public MenuShop shop;
    public GameObject main;
	public GameObject shopADs;
	public GameObject lets_run;
    public TYPE type;
   
    void Back()
    {
		if (null != shopADs) {
			shopADs.SetActive (false);
		}
        // main is shown again only if the shop is not open.
        if (null != main && (!shop.gameObject.activeSelf))
        {
            main.SetActive(true);
        }
        
		if (Player.Instance != null && 
			(!Player.Instance.isGameEnded) && 
			null == main &&
			null != lets_run &&
			(!shop.gameObject.activeSelf))
		{
			lets_run.SetActive (true);
		}
		gameObject.SetActive(false);
    }

    void Shop()
    {
        if (null!=main)    
        {
            main.SetActive(false);
        }
		if (null != shopADs) {
			shopADs.SetActive (false);
		}
        shop.gameObject.SetActive(true);

        if (type == TYPE.POP_GOLD)
        {
            shop.ShowCoins();
        }
        
        if(type == TYPE.POP_HEART)
        {
            shop.ShowHearts();
        }

        if (type == TYPE.POP_GEM)
        {
            shop.ShowGems();
        }
        
		if (Player.Instance != null)
		{
			// When a Player is present, opening the shop pauses the game by setting timeScale to
			// 0.
			Time.timeScale = 0;
		}
        gameObject.SetActive(false);
    }

	void OnEnable()
	{
		// Opening this prompt hides lets_run; Back may show it again.
		if (null != lets_run) {
			lets_run.SetActive (false);
		}
	}
}
