/*
 * Owns three foreground overlays: speed clear, last map and boss escape. Each is found among this
 * object's children, inactive ones included, on first use and then cached; the lookup repeats if
 * the cached component has been destroyed. Showing an overlay activates its object and starts that
 * overlay's own show routine; hiding only deactivates the object.
 */
using UnityEngine;
using App.Scene.Battle.UI;

public class BattleUIForegroundController : MonoBehaviour
{
	private SpeedClearController speedClearController = null;
	private LastMapController   lastMapController = null;
	private BossEscapeViewController bossEscapeViewController = null;
	public SpeedClearController SpeedClearController
	{
		get
		{
			if(speedClearController == null)
			{
				// Passing true includes inactive children, which matters because the overlays
				// start hidden.
				speedClearController = this.GetComponentInChildren<SpeedClearController>(true);
			}
			return speedClearController;
		}
	}
	public LastMapController LastMapController
	{
		get
		{
			if(lastMapController == null)
			{
				lastMapController = this.GetComponentInChildren<LastMapController>(true);
			}
			return lastMapController;
		}
	}

	public BossEscapeViewController BossEscapeViewController
	{
		get
		{
			if(bossEscapeViewController == null)
			{
				bossEscapeViewController = this.GetComponentInChildren<BossEscapeViewController>(true);
			}
			return bossEscapeViewController;
		}
	}
	public void ShowSpeedClear(bool value = true)
	{
		if (value)
		{
			SpeedClearController.gameObject.SetActive(true);
			// The coroutine is owned by this component, so it stops if this object is disabled or
			// destroyed.
			StartCoroutine(SpeedClearController.ShowSpeedClear());
			}
		else
		{
			SpeedClearController.gameObject.SetActive(false);
		}
	}

	public void ShowLastMapText(bool value = true)
	{
		if (value)
		{
			LastMapController.gameObject.SetActive(true);
			LastMapController.ShowLastMapText(true);
		}
		else
		{
			LastMapController.gameObject.SetActive(false);
		}
	}

	public void ShowBossEscapeView(bool value)
	{
		if (value)
		{
			BossEscapeViewController.gameObject.SetActive(true);
			BossEscapeViewController.ShowBossEscapeView(true);
		}
		else
		{
			BossEscapeViewController.gameObject.SetActive(false);
		}
	}
}
