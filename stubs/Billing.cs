// Stand-in for the Google Play billing service (play.billing.v3): it connects, lists the asked-for
// products without prices, and never takes a payment, so every purchase stays unpaid.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;

namespace play.billing.v3
{
	public interface IPlayListener
	{
		void Connected();
		void Disconnected();
	}

	public static class Security
	{
		public static bool ExpectSignature { get; set; }
	}

	public abstract class Response
	{
		public bool Success;
		public string Message;
	}

	public abstract class BillingRequest<T> where T : Response
	{
		public string ItemType { get; }
		public int RequestId { get; }

		protected BillingRequest(string itemType, int requestId)
		{
			ItemType = itemType;
			RequestId = requestId;
		}

		internal abstract T answer();
	}

	public class SkuDetail
	{
		public string Sku { get; set; }
		public string Title { get; set; }
		public string Price { get; set; }
	}

	public class Purchase
	{
		public string Sku { get; set; }
	}

	public class SkuDetailsResponse : Response
	{
		public List<SkuDetail> Details = new List<SkuDetail>();
	}

	public class PurchasesResponse : Response
	{
		public List<Purchase> PurchasedItems = new List<Purchase>();
	}

	public class BuyResponse : Response
	{
	}

	/// <summary>
	/// One detail per asked-for product, named by its id and with no price (there is no catalogue).
	/// </summary>
	public class GetSkuDetails : BillingRequest<SkuDetailsResponse>
	{
		readonly List<string> skus;

		public GetSkuDetails(string itemType, int requestId, List<string> skus) : base(itemType, requestId)
		{
			if (skus == null || skus.Count == 0)
				throw new ArgumentException("At least one product id is needed.", "skus");
			this.skus = new List<string>(skus);
		}

		internal override SkuDetailsResponse answer()
		{
			SkuDetailsResponse r = new SkuDetailsResponse();
			foreach (string sku in skus)
			{
				SkuDetail d = new SkuDetail();
				d.Sku = sku;
				d.Title = sku;
				d.Price = "";
				r.Details.Add(d);
			}
			r.Success = true;
			return r;
		}
	}

	/// <summary>
	/// The items a test marked paid (BillingService.markPaid); none otherwise.
	/// </summary>
	public class GetPurchases : BillingRequest<PurchasesResponse>
	{
		public GetPurchases(string itemType, int requestId) : base(itemType, requestId)
		{
		}

		internal override PurchasesResponse answer()
		{
			PurchasesResponse r = new PurchasesResponse();
			foreach (string sku in BillingService.getPaid())
			{
				Purchase p = new Purchase();
				p.Sku = sku;
				r.PurchasedItems.Add(p);
			}
			r.Success = true;
			return r;
		}
	}

	/// <summary>
	/// Always fails: no payment can be made on desktop.
	/// </summary>
	public class Buy : BillingRequest<BuyResponse>
	{
		readonly string sku;

		public Buy(string sku, int requestId, string itemType, string payload) : base(itemType, requestId)
		{
			this.sku = sku;
		}

		internal override BuyResponse answer()
		{
			BuyResponse r = new BuyResponse();
			r.Success = false;
			r.Message = "Not paid: there is no billing service on this desktop, so " + sku + " stays unpaid.";
			return r;
		}
	}

	public class BillingService
	{
		static readonly List<string> paid = new List<string>();
		readonly IPlayListener listener;

		public BillingService(Activity activity, IPlayListener listener, string appKey)
		{
			this.listener = listener;
		}

		/// <summary>
		/// Always connects: tells the listener, then answers true.
		/// </summary>
		public Task<bool> Connect()
		{
			if (listener != null)
				listener.Connected();
			return Task.FromResult(true);
		}

		public Task<T> SendRequest<T>(BillingRequest<T> request) where T : Response
		{
			try
			{
				return Task.FromResult(request.answer());
			}
			catch (Exception e)
			{
				return Task.FromException<T>(e);
			}
		}

		/// <summary>
		/// For tests only: marks an item paid, so GetPurchases lists it. Nothing in the game may
		/// call this.
		/// </summary>
		public static void markPaid(string sku)
		{
			lock (paid)
			{
				if (!paid.Contains(sku))
					paid.Add(sku);
			}
		}

		/// <summary>
		/// For tests only: makes every item unpaid again.
		/// </summary>
		public static void clearPaid()
		{
			lock (paid)
			{
				paid.Clear();
			}
		}

		internal static List<string> getPaid()
		{
			lock (paid)
			{
				return new List<string>(paid);
			}
		}
	}
}
