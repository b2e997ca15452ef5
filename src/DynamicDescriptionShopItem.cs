/*
 * Shop item whose description is a format string filled from an argument array returned by a
 * delegate.
 */
using UnityEngine;
using System;

public class DynamicDescriptionShopItem : ShopItem
{
	public Func<object[]> dynamicDescriptionDelegate;

	public override string Description
	{
		get
		{
			return string.Format(base.Description, dynamicDescriptionDelegate());
		}
	}
}
