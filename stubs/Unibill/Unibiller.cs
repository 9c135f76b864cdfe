// Stand-in for the Unibill billing plug-in: Unibiller, PurchasableItem, PurchaseEvent, UnibillState.
// The items are those of Unibill's inventory file, Resources "unibillInventory"
// ({"items":[{"id","name","description","price"}]}), or those given to Initialise. There is no store
// here: every purchase ends cancelled, unpaid, unless a test has called AllowNextPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Unibill;

namespace Unibill
{
	public enum UnibillState
	{
		SUCCESS,
		SUCCESS_WITH_ERRORS,
		CRITICAL_ERROR
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }

		public PurchaseEvent(PurchasableItem item, string receipt)
		{
			PurchasedItem = item;
			Receipt = receipt;
		}
	}
}

public class PurchasableItem
{
	public string Id { get; private set; }
	public string name { get; private set; }
	public string description { get; private set; }
	public string localizedTitle { get { return name; } }
	public string localizedPriceString { get; private set; }
	public string receipt { get; internal set; }

	public PurchasableItem(string id, string name, string description, string price)
	{
		Id = id;
		this.name = name;
		this.description = description;
		localizedPriceString = price;
	}
}

public static class Unibiller
{
	static List<PurchasableItem> items = new List<PurchasableItem>();
	static int paidPurchases;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	static Unibiller()
	{
		EngineHost.Resetting += () =>
		{
			items = new List<PurchasableItem>();
			paidPurchases = 0;
			onBillerReady = null;
			onPurchaseCompleteEvent = null;
			onPurchaseCancelled = null;
			onPurchaseFailed = null;
			onTransactionsRestored = null;
		};
	}

	public static PurchasableItem[] AllPurchasableItems
	{
		get { return items.ToArray(); }
	}

	/// <summary>Called by a test only: the next purchase is paid and completes with a receipt.</summary>
	public static void AllowNextPurchase()
	{
		paidPurchases++;
	}

	public static void Initialise(List<PurchasableItem> runtimeItems)
	{
		items = runtimeItems != null ? new List<PurchasableItem>(runtimeItems) : ReadInventory();
		Debug.Log("[Unibill] Initialise: " + items.Count + " items");
		// Readiness is always reported as SUCCESS here, with no store contacted, even when no
		// inventory file was found and the item list is empty.
		EngineHost.Post(() => { if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS); });
	}

	static List<PurchasableItem> ReadInventory()
	{
		var list = new List<PurchasableItem>();
		TextAsset file = Resources.Load("unibillInventory") as TextAsset;
		if (file == null)
			return list;
		using (JsonDocument doc = JsonDocument.Parse(file.text))
		{
			foreach (JsonElement e in doc.RootElement.GetProperty("items").EnumerateArray())
			{
				list.Add(new PurchasableItem(Text(e, "id"), Text(e, "name"), Text(e, "description"), Text(e, "price")));
			}
		}
		return list;
	}

	static string Text(JsonElement e, string key)
	{
		JsonElement v;
		return e.TryGetProperty(key, out v) ? v.GetString() : null;
	}

	public static void initiatePurchase(string id, string developerPayload)
	{
		Debug.Log("[Unibill] initiatePurchase " + id);
		PurchasableItem item = items.FirstOrDefault(i => i.Id == id);
		if (item == null)
		{
			Debug.LogError("[Unibill] unknown product " + id);
			return;
		}
		EngineHost.Post(() =>
		{
			if (paidPurchases > 0)
			{
				paidPurchases--;
				// The receipt is a made-up text built from the product id, not one issued by a
				// store.
				item.receipt = "receipt:" + id;
				Debug.Log("[Unibill] purchase of " + id + " completed");
				if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, item.receipt));
			}
			else
			{
				Debug.Log("[Unibill] purchase of " + id + " cancelled: no store, not paid");
				if (onPurchaseCancelled != null) onPurchaseCancelled(item);
			}
		});
	}

	public static void restoreTransactions()
	{
		Debug.Log("[Unibill] restoreTransactions: not signed in to a store");
		// Restoring always reports failure here, so no earlier purchase is ever restored.
		EngineHost.Post(() => { if (onTransactionsRestored != null) onTransactionsRestored(false); });
	}
}
