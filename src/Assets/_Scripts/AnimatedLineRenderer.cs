/*
 * Animates a line renderer's material as a Columns by Rows sprite sheet. Start gives the renderer
 * its own material copy, and each step of the loop shows one tile chosen at random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatedLineRenderer : MonoBehaviour 
{
	public int Columns = 2;
	public int Rows = 2;
	public float FramesPerSecond = 1f;
	
	public bool RunOnce; 

	public float RunTimeInSeconds 
	{
		get 
		{ 
			// Example: 2 columns, 2 rows and 1 frame per second give 4 seconds.
			return (1 / FramesPerSecond) * (Columns * Rows);    
		}
	}

	private Material materialCopy;

	void Start() 
	{
		// Copying the material keeps offset changes off other renderers that share the original.
		materialCopy = new Material(GetComponent<LineRenderer>().sharedMaterial);
		GetComponent<LineRenderer>().sharedMaterial = materialCopy;

		Vector2 currentTextureScale = new Vector2(1f/Columns, 1f/Rows);
		GetComponent<LineRenderer>().sharedMaterial.SetTextureScale("_MainTex", currentTextureScale);
	}

	void OnEnable () 
	{
		StartCoroutine(UpdateTiling());
	}

	IEnumerator UpdateTiling() 
	{
		float x = 0f;
		float y = 0f;

		Vector2 offset = Vector2.zero;

		while(true) 
		{
			int rowIndex = Random.Range (0, Rows);
			int colIndex = Random.Range (0, Columns);

			// Offsets are tile fractions: row 1 of 2 gives y 0.5.
			y = (float)rowIndex / Rows;
			x = (float)colIndex / Columns;
		
			offset.Set(x, y);
			GetComponent<LineRenderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
			yield return new WaitForSeconds(1f / FramesPerSecond);

			if(RunOnce)
				yield break;
		}
	}
}
