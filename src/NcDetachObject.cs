/*
 * Effect component that sends speed changes and activation on to a separately linked GameObject,
 * so that object follows this effect.
 */
using UnityEngine;

public class NcDetachObject : NcEffectBehaviour
{
	public GameObject m_LinkGameObject = null;

	public static NcDetachObject Create(GameObject parentObj, GameObject linkObject)
	{
		NcDetachObject bh = parentObj.AddComponent<NcDetachObject>();
		bh.m_LinkGameObject = linkObject;

		return bh;
	}

	public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
	{
		// Speed is forwarded only for runtime changes; other speed updates are ignored here.
		if ( bRuntime )
			NsEffectManager.AdjustSpeedRuntime(m_LinkGameObject, fSpeedRate);
	}

	public override void OnSetActiveRecursively(bool bActive)
	{
		if ( m_LinkGameObject != null )
		{
			NsEffectManager.SetActiveRecursively(m_LinkGameObject, bActive);
		}
	}
}
