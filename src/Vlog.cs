/*
 * Moves this object to sibling index 0 or 5, changing its order among its siblings.
 */
using UnityEngine;

public class Vlog : MonoBehaviour {

	public void UpGameObject()
	{
		gameObject.transform.SetSiblingIndex(0);
	}

	public void DownGameObject()
	{
		gameObject.transform.SetSiblingIndex(5);
	}
}
