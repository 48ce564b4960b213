// Stand-in for the app-store billing service: knows no prices and answers every purchase unpaid,
// unless a test itself asks for prices or paid answers.
using System;
using System.Collections.Generic;

namespace Billing {
	public static class BillingStore {
		static readonly Dictionary<string, string> prices = new Dictionary<string, string>();
		static bool answerPaid;

		// The store price of a product; null when unknown.
		public static string GetPrice(string sku) {
			string p;
			return sku != null && prices.TryGetValue(sku, out p) ? p : null;
		}

		public static void Purchase(string sku, Action<string, bool> done) {
			Console.WriteLine("Billing: purchase requested: " + sku + (answerPaid ? " (paid)" : " (unpaid)"));
			if (done != null) done(sku, answerPaid);
		}

		// Test-only settings.
		public static void SetPrice(string sku, string price) {
			prices[sku] = price;
		}

		public static void AnswerPaidForTest(bool paid) {
			answerPaid = paid;
		}
	}
}
