/*
 * Merges the world bounds of every renderer under a component. The empty start box is replaced
 * rather than encapsulated, so the origin is not pulled in. With no renderers it returns zero-size
 * bounds at the origin.
 */
using UnityEngine;

public static class MonobehaviourExtensions
{
	public static Bounds GetBoundsIncludingChildren(this MonoBehaviour mono)
	{			
		var r = new Bounds();

		var renderers = mono.GetComponentsInChildren<Renderer>();

		foreach(var renderer in renderers)
		{	
			if(r.size != Vector3.zero)
			{
				r.Encapsulate(renderer.bounds);
			}
			else
				r = renderer.bounds;
		}

		return r;
	}
}
