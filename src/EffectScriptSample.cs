/*
 * Empty NcEffectBehaviour subclass whose Unity message methods have no bodies.
 */
using UnityEngine;

// EffectBehaviour를 상속받아야 합니다.
public class EffectScriptSample : NcEffectBehaviour
{
	void Awake()
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}

	void FixedUpdate()
	{
	}

	public void LateUpdate()
	{
	}

	void OnDrawGizmos()
	{
	}
}
