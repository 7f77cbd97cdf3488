/*
 * Holds the geometry of one list level (its number, y, height and the gap between buttons), and
 * Lerp blends two levels during a level animation.
 */
using UnityEngine;
using JsonFx.Json;

public struct ListPosition
{
	public int listLevel;
	public float y;
	public float Height;
	public float Boarder;

    public ListPosition(int getLevel, float getY, float getHeight, float getBoarder)
	{
		listLevel = getLevel;
		y = getY;
		Height = getHeight;
		Boarder = getBoarder;
	}

	public ListPosition(ListPosition example)
	{
		listLevel = example.listLevel;
		y = example.y;
		Height = example.Height;
		Boarder = example.Boarder;
	}

	public static ListPosition Lerp(ListPosition startValue, ListPosition endValue, float blendingvalue)
	{
		// The level number jumps to the target at once, while y, height and border blend: y 425 to
		// 217 at 0.5 gives 321.
		int tmpLevel = endValue.listLevel;
		float tmpY = Mathf.Lerp(startValue.y, endValue.y, blendingvalue);
		float tmpHeight = Mathf.Lerp(startValue.Height, endValue.Height, blendingvalue);
		float tmpBoarder = Mathf.Lerp(startValue.Boarder, endValue.Boarder, blendingvalue);

		return new ListPosition(tmpLevel, tmpY, tmpHeight, tmpBoarder);
	}
}
