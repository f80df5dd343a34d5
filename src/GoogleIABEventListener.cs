using UnityEngine;
using System.Collections.Generic;

public class GoogleIABEventListener : MonoBehaviour
{
	public SceneController controller;
	private string str;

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
		str = "billingSupportedEvent";
	}
	
	
	void billingNotSupportedEvent( string error )
	{
		
		str = "billingNotSupportedEvent";
	}
	
	
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		str = "queryInventorySucceededEvent";
		Prime31.Utils.logObject( purchases );
		Prime31.Utils.logObject( skus );
	}
	
	
	void queryInventoryFailedEvent( string error )
	{
		str = "queryInventoryFailedEvent";
	}

	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		str = "purchaseCompleteAwaitingVerificationEvent";
	}

	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		str = "purchaseSucceededEvent";
		controller.SavePurchaseAds();
		controller.HideBanner();
		controller.DestroyBanner();
	}
	void purchaseFailedEvent( string error )
	{
		str = "purchaseFailedEvent";
	}

	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		str = "consumePurchaseSucceededEvent";
	}

	void consumePurchaseFailedEvent( string error )
	{
		str = "consumePurchaseFailedEvent";
	}
}
