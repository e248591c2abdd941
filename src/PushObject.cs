/*
 * Returns its object to the pool _destroyDelay seconds after each enable. SetDestroyDelay restarts
 * that timer, and PushObj cancels any pending call before pushing.
 */
using UnityEngine;

public class PushObject : MonoBehaviour
{
	public float _destroyDelay;
	public string _name;
	private void Awake()
	{

	}

	private void OnEnable()
	{
		Invoke("PushObj", _destroyDelay);
	}

	public void PushObj()
	{
		if (IsInvoking("PushObj"))
		{ CancelInvoke("PushObj"); }

		MNObjectPool.instance.PushToPool(_name, gameObject);
	}

	public void SetDestroyDelay(float delay)
	{
		_destroyDelay = delay;
		if (IsInvoking("PushObj"))
		{ CancelInvoke("PushObj"); }

		Invoke("PushObj", _destroyDelay);
	}
}
