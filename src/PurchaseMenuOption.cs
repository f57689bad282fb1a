/*
 * In demo builds, starts the platform purchase directly in call or web mode, or opens the purchase
 * menu in menu mode; outside demos it does nothing, and an unknown mode throws.
 */
using UnityEngine;
using System;
using Multiplatform;

public class PurchaseMenuOption : MonoBehaviour
{
	[SerializeField] private Menu purchaseMenu;
	
	public void Execute()
	{
		if (Platform.Current.IsDemo)
		{
			switch (Platform.Current.PurchaseMode)
			{
				case PurchaseMode.Call:
				case PurchaseMode.Web:
					Platform.Current.Purchase();
					break;
				case PurchaseMode.Menu:
					purchaseMenu.gameObject.SetActive(true);
					purchaseMenu.Show();
					break;
				default:
					throw new System.InvalidOperationException("Unknown PurchaseMode '" + Platform.Current.PurchaseMode);
			}
		}
	}
}
