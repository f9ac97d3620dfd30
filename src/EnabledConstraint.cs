/*
 * While active, each frame sets the child's active state to the parent's own activeSelf flag.
 */
using UnityEngine;

public class EnabledConstraint : MonoBehaviour
{
	[SerializeField]
	GameObject parent;
	[SerializeField]
	GameObject child;
	[SerializeField]
	bool active;

	void Update()
	{
		if (!active) { return; }
		child.SetActive(parent.activeSelf);
	}
}
