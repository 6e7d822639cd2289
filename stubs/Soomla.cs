// Stand-in for the Soomla store plug-in and the app store's billing behind it (a billing service, not
// rebuilt): the store registers the goods it is given; its market answers unpaid, so nothing is bought.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store {

	public interface IStoreAssets {
		int GetVersion ();
		VirtualCurrency[] GetCurrencies ();
		VirtualGood[] GetGoods ();
		VirtualCurrencyPack[] GetCurrencyPacks ();
		VirtualCategory[] GetCategories ();
	}

	public class VirtualCurrency {
	}

	public class VirtualCurrencyPack {
	}

	public class VirtualCategory {
	}

	public class MarketItem {
		public enum Consumable { NONCONSUMABLE }

		public readonly string ProductId;

		public MarketItem (string productId, Consumable consumable, double price) {
			ProductId = productId;
		}
	}

	public class PurchaseWithMarket {
		public readonly MarketItem MarketItem;

		public PurchaseWithMarket (MarketItem marketItem) {
			MarketItem = marketItem;
		}
	}

	public class PurchasableVirtualItem {
		public readonly string ItemId;
		public readonly PurchaseWithMarket PurchaseType;

		public PurchasableVirtualItem (string name, string description, string itemId, PurchaseWithMarket purchaseType) {
			ItemId = itemId;
			PurchaseType = purchaseType;
		}
	}

	public class VirtualGood : PurchasableVirtualItem {
		public VirtualGood (string name, string description, string itemId, PurchaseWithMarket purchaseType)
			: base (name, description, itemId, purchaseType) {
		}
	}

	public class LifetimeVG : VirtualGood {
		public LifetimeVG (string name, string description, string itemId, PurchaseWithMarket purchaseType)
			: base (name, description, itemId, purchaseType) {
		}
	}

	public static class StoreEvents {
		public static event Action<PurchasableVirtualItem, string> OnItemPurchased;
		public static event Action<bool> OnRestoreTransactionsFinished;

		internal static void ItemPurchased (PurchasableVirtualItem item, string payload) => OnItemPurchased?.Invoke (item, payload);
		internal static void RestoreTransactionsFinished (bool success) => OnRestoreTransactionsFinished?.Invoke (success);
	}

	public static class SoomlaStore {
		internal static readonly Dictionary<string, PurchasableVirtualItem> goods = new Dictionary<string, PurchasableVirtualItem> ();

		public static void Initialize (IStoreAssets storeAssets) {
			// Only goods are registered here; unlike Soomla, which also takes the currencies,
			// packs and categories, this stub ignores them.
			foreach (VirtualGood good in storeAssets.GetGoods ())
				goods [good.ItemId] = good;
		}

		public static void RestoreTransactions () {
			// Reports success at once with nothing restored, where Soomla asks the store's billing
			// service first.
			StoreEvents.RestoreTransactionsFinished (true);
		}
	}

	public static class StoreInventory {
		public static void BuyItem (string itemId) {
			if (!SoomlaStore.goods.TryGetValue (itemId, out PurchasableVirtualItem item))
				throw new UnityException ("the store holds no item " + itemId);
			Market.Buy (item);
		}
	}

	/// <summary>The app store's billing. It answers unpaid; only a test's own call sets Pays.</summary>
	public static class Market {
		public static bool Pays;

		internal static void Buy (PurchasableVirtualItem item) {
			if (!Pays) {
				Debug.Log ("Market: " + item.PurchaseType.MarketItem.ProductId + " not paid");
				return;
			}
			StoreEvents.ItemPurchased (item, "");
		}
	}
}
