using UnityEngine;
using Soomla;
using Soomla.Store;

/// <summary>
/// This class defines our game's economy, which includes virtual goods, virtual currencies, currency packs
/// and virtual categories.
/// </summary>
public class IAPAssets : IStoreAssets {
	
	/// <summary>
	/// see parent.
	/// </summary>
	public int GetVersion() {
		return 0;
	}
	
	/// <summary>
	/// see parent
	/// </summary>
	public VirtualCurrency[] GetCurrencies() {
		// There are no currencies, packs or categories, because the only good is bought with real
		// money through the market.
		return new VirtualCurrency[]{};
	}

	/// <summary>
	/// see parent
	/// </summary>
	public VirtualGood[] GetGoods() { 
		// This is the only good. MenuManager compares purchased item ids against it.
		return new VirtualGood[] {NO_ADS};
	}

	/// <summary>
	/// see parent
	/// </summary>
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[] {};
	}

	/// <summary>
	/// see parent
	/// </summary>
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}
	
	
	/// <summary>
	/// The single non-consumable good that removes ads.
	/// </summary>


	public static LifetimeVG NO_ADS = new LifetimeVG(
		"Remove Ads",								// name
		"Permanently removes all ads from the app",	// description
		"rotaty_remove_ads_id",						// item id
		new PurchaseWithMarket(new MarketItem(
			"rotaty_remove_ads",					// product id
			MarketItem.Consumable.NONCONSUMABLE,
			1.99										// price
	)));
	


	
	/// <summary> 
	/// Product id.
	/// </summary>
	public const string NO_ADS_NONCONS_PRODUCT_ID = "rotaty_remove_ads";

}
