using UnityEngine;

/// <summary>
/// Base of the effect components: NsEffectManager passes speed changes and activation on to each.
/// </summary>
public class NcEffectBehaviour : MonoBehaviour
{
	public virtual void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
	{
	}

	public virtual void OnSetActiveRecursively(bool bActive)
	{
	}
}
