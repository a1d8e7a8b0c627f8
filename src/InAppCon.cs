/*
 * Android in-app purchases for four gem packs through the billing plugin. init registers the
 * products and event listeners and then loads the store. Once billing setup succeeds, product
 * details are fetched, and any pack that is still owned gets consumed. A successful consume
 * credits gems through the main GUI controller. Every purchase is consumed right away, so the same
 * pack can be bought again.
 */
using UnityEngine;
using UnionAssets.FLE;

/// <summary>
/// 
/// InApp Control
/// 
/// </summary>

public class InAppCon : MonoBehaviour 
{	

	public const string GEMS_20 = "20_gems";		
	public const string GEMS_110 = "110_gems";	
	public const string GEMS_230 = "230_gems";	
	public const string GEMS_600 = "600_gems";

	/// <summary>
	/// This is static but set in an instance Awake, so consume callbacks need that Awake to have
	/// run first.
	/// </summary>
	private static GUIControl_Main guiControl;

	void Awake()
	{
		guiControl = FindObjectOfType(typeof(GUIControl_Main)) as GUIControl_Main;
	}
	
	private static bool ListnersAdded = false;
	private static bool _isInited = false;
	
	
	//--------------------------------------
	// INITIALIZE
	//--------------------------------------


	
	public static void init() 
	{
		// Repeat calls return at once, so products and listeners are registered only one time.
		if (ListnersAdded) {
			return;
		}


		AndroidInAppPurchaseManager.instance.addProduct(InAppCon.GEMS_20);		
		AndroidInAppPurchaseManager.instance.addProduct(InAppCon.GEMS_110);	
		AndroidInAppPurchaseManager.instance.addProduct(InAppCon.GEMS_230);	
		AndroidInAppPurchaseManager.instance.addProduct(InAppCon.GEMS_600);					
		
		
		// The listeners are attached before loadStore, so the setup-finished event cannot be
		// missed.
		AndroidInAppPurchaseManager.instance.addEventListener("on_product_purchased", OnProductPurchased);
		AndroidInAppPurchaseManager.instance.addEventListener("on_product_consumed", OnProductConsumed);		
		AndroidInAppPurchaseManager.instance.addEventListener ("on_billing_setup_finished", OnBillingConnected);
		

		
		AndroidInAppPurchaseManager.instance.loadStore();
		
		ListnersAdded = true;
	}

	public static void purchase(string SKU) 
	{
		AndroidInAppPurchaseManager.instance.purchase(SKU);
	}
	
	//--------------------------------------
	//  CONSUM
	//--------------------------------------
	
	public static void consume(string SKU) 
	{	
		AndroidInAppPurchaseManager.instance.consume(SKU);
	}
	

	public static bool isInited {
		get {
			return _isInited;
		}
	}

	/// <summary>
	/// A successful purchase is followed by a consume, and gems are granted only when the consume
	/// event comes back. An unknown SKU does nothing.
	/// </summary>
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {				
		switch(purchase.SKU) {
		case InAppCon.GEMS_20:
			consume(InAppCon.GEMS_20);
			break;
			
		case InAppCon.GEMS_110:
			consume(InAppCon.GEMS_110);
			break;
			
		case InAppCon.GEMS_230:
			consume(InAppCon.GEMS_230);
			break;
			
		case InAppCon.GEMS_600:
			consume(InAppCon.GEMS_600);
			break;
		}
	}
	
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {
		
		switch(purchase.SKU) {
		case InAppCon.GEMS_20:
			guiControl.Gems20Update();
			break;
			
		case InAppCon.GEMS_110:
			guiControl.Gems110Update();
			break;
			
		case InAppCon.GEMS_230:
			guiControl.Gems230Update();
			break;
			
		case InAppCon.GEMS_600:
			guiControl.Gems600Update();
			break;
		}

	}
	
	//--------------------------------------
	//  PURCHASE
	//--------------------------------------
	
	static void OnProductPurchased(CEvent e) 
	{		
		BillingResult result = e.data as BillingResult;
		if(result.isSuccess) {
			OnProcessingPurchasedProduct(result.purchase);
		} else {
			// Every failure response gets this same cancel message, along with the plugin's
			// response code.
			AndroidMessage.Create("Product Purchase Failed", "User Cancelled (error code : " + result.response.ToString() + ")");
		}
	}

	static void OnProductConsumed(CEvent e) 
	{	
		BillingResult result = e.data as BillingResult;
		if(result.isSuccess) {
			OnProcessingConsumeProduct(result.purchase);
		}
	}

	
	//--------------------------------------
	//  BILLING SETUP EVENTS
	//--------------------------------------
	
	private static void OnBillingConnected(CEvent e) 
	{

		BillingResult result = e.data as BillingResult;
		
		// This listener removes itself, so it handles only one setup result.
		AndroidInAppPurchaseManager.instance.removeEventListener ("on_billing_setup_finished", OnBillingConnected);		
		if(result.isSuccess) {
			AndroidInAppPurchaseManager.instance.addEventListener ("on_retrieve_produc_finished", OnRetrieveProductsFinised);			
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();			
		} 
	}
	
	//--------------------------------------
	//  products retrieve
	//--------------------------------------

	private static void OnRetrieveProductsFinised(CEvent e) 
	{
		BillingResult result = e.data as BillingResult;
		AndroidInAppPurchaseManager.instance.removeEventListener("on_retrieve_produc_finished", OnRetrieveProductsFinised);
		if(result.isSuccess) {
			UpdateStoreData();
			// isInited turns true only after both setup and the product details request have
			// succeeded.
			_isInited = true;
		}
	}
	
	/// <summary>
	/// Packs bought but never consumed, for example when a purchase was interrupted, are consumed
	/// here, and that grants their gems through the consume event.
	/// </summary>
	private static void UpdateStoreData() 
	{
		foreach(GoogleProductTemplate template in AndroidInAppPurchaseManager.instance.inventory.products) {
		}
		
		
		if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(GEMS_20)) {
			InAppCon.consume(InAppCon.GEMS_20);
		}	
		if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(GEMS_110)) {
			InAppCon.consume(InAppCon.GEMS_110);
		}	
		if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(GEMS_230)) {
			InAppCon.consume(InAppCon.GEMS_230);
		}	
		if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(GEMS_600)) {
			InAppCon.consume(InAppCon.GEMS_600);
		}	


	}
	


}
