/*
 * Places transforms at fixed gaps around local x 0, either in one centered row or in two rows.
 */
using UnityEngine;

public static class UIHelper
{

	public static void AlignSpritesHorizontally(Transform[] transforms, int visibleCount, float xGap = 1f)
	{
		// visibleCount/2 is integer division. With 4 items and a gap of 1, xOffset is -2 and the
		// half-gap shift is 0.5, giving -1.5, -0.5, 0.5 and 1.5. With 3 items, no shift is needed
		// and they land at -1, 0 and 1.
		float xOffset = visibleCount/2 * -xGap;
		Vector3 newPosition = Vector3.zero;

		float ifEven = 0f;
		if (visibleCount % 2 == 0)
		{
			ifEven = xGap * 0.5f;
		}			
		
		for (int i = 0; i < transforms.Length; i++)
		{
			if (i < visibleCount)
			{
				newPosition.x = xOffset + (xGap * i) + ifEven;
				transforms[i].localPosition = newPosition;
			}
		}
	}

	// 2 row, 1 column
	public static void AlignSpritesHorizontally(Transform[] transforms, int visibleCount, int row, float xGap, float yGap)
	{
		Vector3 newPosition = Vector3.zero; // new position
		bool isEven = false; // flag for placing row between column

		float ifEven = 0f;
		// row sets only the column count, and each column still takes up to two items. The items
		// alternate between +yGap/2 (top) and -yGap/2 (bottom).
		int columns = Mathf.CeilToInt((float)transforms.Length / (float)row); // columns :: how many across from left to right		

		int spriteIndex = 0;

		if(columns % 2 == 0)
		{
			ifEven = xGap * 0.5f;
		}
			
		float xOffset = columns/2 * -xGap;		
		for(int i=0;i<columns;i++)
		{			
			newPosition.x = xOffset + (xGap * i) + ifEven;

			for(int j=0;j<2;j++)
			{
				if(spriteIndex < transforms.Length)
				{
					// place the sprites top and bottom
					if (isEven)
					{
						newPosition.y = (yGap / 2f) * -1f;
					}
					else
					{
						newPosition.y = yGap / 2f;
					}
					isEven = !isEven;

					transforms[spriteIndex].localPosition = newPosition;
					spriteIndex++;
				}
			}
			
		}
	}

	public static Vector3[] GetSpritesAlignment(Transform[] transforms, int visibleCount, float xGap)
	{
		// Uses the same spacing as the first overload but returns the positions instead of
		// applying them. Entries at or past visibleCount stay Vector3.zero.
		Vector3[] newList = new Vector3[transforms.Length];

		float xOffset = visibleCount / 2 * -xGap;
		Vector3 position = Vector3.zero;

		float ifEven = 0f;
		if (visibleCount % 2 == 0)
		{
			ifEven = xGap * 0.5f;
		}

		for (int i = 0; i < transforms.Length; i++)
		{
			if (i < visibleCount)
			{
				position.x = xOffset + (xGap * i) + ifEven;

				newList[i] = position;
			}
		}

		return newList;
	}
}
