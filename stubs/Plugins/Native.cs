// Stands in for the native phone bridge (TELRELIN.Native): web pages, store billing, purchase confirmation, push token.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace TELRELIN
{
	/// <summary>
	/// The bridge to the phone. Answers come back the Unity way: the named object gets
	/// SendMessage(method, answer). Nothing is paid or signed in here:
	/// - OpenUrl: the page is closed without reaching its finish token: answer "" (not signed in).
	/// - AskToBuy: the store answers "" (no purchase made), unless a test sets TestPurchaseAnswer.
	/// - RequestProduct: answers the purchases still waiting for confirmation, "json;signature;..."
	///   (what BuyPointControll.onQueryInventoryFinished parses): none unless a test paid.
	/// - AskToConfirm: consumes the purchases whose tokens the server accepted; no answer.
	/// - GetNotifyTokenCo: the phone has no push token: answers "" after a frame.
	/// - MyCardInAppBilling: the MyCard page is left without paying; no answer.
	/// </summary>
	public static class Native
	{
		/// <summary>
		/// Test hook, null by default (then every purchase is unpaid). Given the SKU, returns the
		/// store's purchase data JSON (with "productId" and "purchaseToken") and its signature as
		/// "json;signature", or null for no purchase.
		/// </summary>
		public static Func<string, string> TestPurchaseAnswer;

		// Paid purchases that the game server has not confirmed yet: "json;signature".
		static readonly List<string> s_Pending = new List<string>();

		static void Answer(string objName, string method, string answer)
		{
			GameObject go = GameObject.Find(objName);
			if (go != null) go.SendMessage(method, answer, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>URL of a newer executable to download; empty: this one is current.</summary>
		public static string GetExecutableURL()
		{
			return string.Empty;
		}

		/// <summary>Opens url in a web view; when the page reaches finishToken its query goes to objName.method.</summary>
		public static void OpenUrl(string url, string objName, string method, string finishToken)
		{
			Answer(objName, method, string.Empty);
		}

		/// <summary>Asks the store for the unconfirmed purchases; they go to objName.method.</summary>
		public static void RequestProduct(string objName, string method)
		{
			Answer(objName, method, string.Join(";", s_Pending.ToArray()));
		}

		/// <summary>Opens the store's buy dialog for sku; the purchase (or "") goes to objName.method.</summary>
		public static void AskToBuy(string sku, string objName, string method)
		{
			string answer = TestPurchaseAnswer != null ? TestPurchaseAnswer(sku) : null;
			if (!string.IsNullOrEmpty(answer)) s_Pending.Add(answer);
			Answer(objName, method, answer ?? string.Empty);
		}

		/// <summary>Consumes the purchases with these tokens: the server has credited them.</summary>
		public static void AskToConfirm(IEnumerable<string> tokens)
		{
			if (tokens == null) return;
			HashSet<string> done = new HashSet<string>(tokens);
			s_Pending.RemoveAll(p => done.Contains(TokenOf(p)));
		}

		static string TokenOf(string purchase)
		{
			int end = purchase.LastIndexOf(';');
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(end < 0 ? purchase : purchase.Substring(0, end)))
				{
					JsonElement token;
					return doc.RootElement.TryGetProperty("purchaseToken", out token) ? token.ToString() : null;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>Fetches the push notification token; it goes to receiver.methodName.</summary>
		public static IEnumerator GetNotifyTokenCo(MonoBehaviour receiver, string methodName)
		{
			yield return null;
			if (receiver != null) receiver.SendMessage(methodName, string.Empty, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Opens the MyCard payment page for the account; leaving it pays nothing.</summary>
		public static void MyCardInAppBilling(string account, string url, string loginId)
		{
		}
	}
}
