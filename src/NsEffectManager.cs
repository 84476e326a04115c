using UnityEngine;

public class NsEffectManager
{
	/// <summary>
	/// Every effect under target, target's own included, takes the new speed at run time.
	/// </summary>
	public static void AdjustSpeedRuntime(GameObject target, float fSpeedRate)
	{
		foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
			effect.OnUpdateEffectSpeed(fSpeedRate, true);
	}

	/// <summary>
	/// Every effect under target hears of it first, then target is turned on or off.
	/// </summary>
	public static void SetActiveRecursively(GameObject target, bool bActive)
	{
		foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
			effect.OnSetActiveRecursively(bActive);
		target.SetActive(bActive);
	}
}
