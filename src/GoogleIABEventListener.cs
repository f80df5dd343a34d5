/*
 * Subscribes handlers to the GoogleIABManager billing events while the component is enabled and
 * removes them when it is disabled. Each handler stores its own event name in lastEvent. The
 * inventory-success handler also logs both lists. The purchase-success handler calls
 * SavePurchaseAds on the scene controller, then hides and destroys the banner.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoogleIABEventListener : MonoBehaviour
{
	/// <summary>
	/// Must be assigned before a purchase succeeds, since purchaseSucceededEvent calls it without a
	/// null check.
	/// </summary>
	public SceneController controller;
	/// <summary>
	/// Holds only the name of the latest billing event, and nothing in this class reads it.
	/// </summary>
	private string lastEvent;

	void OnEnable()
	{
		// Listen to all billing events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
	
	
	/// <summary>
	/// Removing the same handlers stops the static events from calling this component after it is
	/// disabled or destroyed.
	/// </summary>
	void OnDisable()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	void OnApplicationQuit()
	{
	}
	
	void billingSupportedEvent()
	{
		lastEvent = "billingSupportedEvent";
	}
	
	
	/// <summary>
	/// The error text is not used, and neither is the error in the other failure handlers below.
	/// </summary>
	void billingNotSupportedEvent( string error )
	{
		
		lastEvent = "billingNotSupportedEvent";
	}
	
	
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		lastEvent = "queryInventorySucceededEvent";
		// Only logs the lists, and no purchase state is changed here.
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
	}
	
	
	void queryInventoryFailedEvent( string error )
	{
		lastEvent = "queryInventoryFailedEvent";
	}

	/// <summary>
	/// purchaseData and signature are not used.
	/// </summary>
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		lastEvent = "purchaseCompleteAwaitingVerificationEvent";
	}

	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		lastEvent = "purchaseSucceededEvent";
		// Does not look at which product was bought, so any successful purchase triggers these
		// three calls.
		controller.SavePurchaseAds();
		controller.HideBanner();
		controller.DestroyBanner();
	}
	void purchaseFailedEvent( string error )
	{
		lastEvent = "purchaseFailedEvent";
	}

	/// <summary>
	/// Consume results only update lastEvent.
	/// </summary>
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		lastEvent = "consumePurchaseSucceededEvent";
	}

	void consumePurchaseFailedEvent( string error )
	{
		lastEvent = "consumePurchaseFailedEvent";
	}
}
