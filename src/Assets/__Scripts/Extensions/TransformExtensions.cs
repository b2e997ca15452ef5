/*
 * Sets single position components in world or local space, sets two scale components and destroys
 * all children. Each setter reads the current vector, changes the chosen fields and assigns it
 * back. Vector3 is a struct returned by value, so its fields cannot be set through the property
 * directly.
 */
using UnityEngine;

public static class TransformExtensions
{
	public static void SetPositionXY(this Transform transform, float x, float y)
	{							
		Vector3 newPosition = transform.position; // prevent garbage collection
		newPosition.x = x;
		newPosition.y = y;
		transform.position = newPosition;
	}

	public static void SetPositionX(this Transform transform, float x)
	{			
		Vector3 newPosition = transform.position; // prevent garbage collection
		newPosition.x = x;
		transform.position = newPosition;
	}

	public static void SetPositionY(this Transform transform, float y)
	{			
		Vector3 newPosition = transform.position; // prevent garbage collection
		newPosition.y = y;
		transform.position = newPosition;
	}

	public static void SetPositionZ(this Transform transform, float z)
	{			
		Vector3 newPosition = transform.position; // prevent garbage collection
		newPosition.z = z;
		transform.position = newPosition;
	}

	public static void SetLocalPositionXY(this Transform transform, float x, float y)
	{							
		Vector3 newPosition = transform.localPosition; // prevent garbage collection
		newPosition.x = x;
		newPosition.y = y;
		transform.localPosition = newPosition;
	}

	public static void SetLocalPositionX(this Transform transform, float x)
	{			
		Vector3 newPosition = transform.localPosition; // prevent garbage collection
		newPosition.x = x;
		transform.localPosition = newPosition;
	}

	public static void SetLocalPositionY(this Transform transform, float y)
	{			
		Vector3 newPosition = transform.localPosition; // prevent garbage collection
		newPosition.y = y;
		transform.localPosition = newPosition;
	}

	public static void SetLocalPositionZ(this Transform transform, float z)
	{			
		Vector3 newPosition = transform.localPosition; // prevent garbage collection
		newPosition.z = z;
		transform.localPosition = newPosition;
	}

	/// <summary>
	/// The z scale is kept as it is.
	/// </summary>
	public static void SetLocalScale(this Transform transform, float x, float y)
	{							
		var newScale = transform.localScale;
		newScale.x = x;
		newScale.y = y;
		transform.localScale = newScale;
	}

	public static void ClearChildren(this Transform transform)
	{
		// GameObject.Destroy is deferred to the end of the frame, so the children stay attached
		// while this loop walks them.
		foreach (Transform child in transform)
		{
			GameObject.Destroy(child.gameObject);
		}
	}
}
