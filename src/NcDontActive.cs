/*
 * Destroys its own GameObject in Awake, so that object never stays in the scene.
 */
using UnityEngine;

public class NcDontActive : NcEffectBehaviour
{
	void Awake()
	{
		Destroy(gameObject);
	}

	void OnEnable()
	{}
}
