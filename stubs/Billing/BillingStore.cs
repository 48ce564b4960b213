// Stand-in for the app-store billing service: knows no prices and answers every purchase unpaid,
// unless a test itself asks for paid answers.
using System;

namespace Billing {
	public static class BillingStore {
		static bool answerPaid;

		public static string GetPrice(string sku) {
			return null;
		}

		public static void Purchase(string sku, Action<string, bool> done) {
			Console.WriteLine("Billing: purchase requested: " + sku + (answerPaid ? " (paid)" : " (unpaid)"));
			if (done != null) done(sku, answerPaid);
		}

		public static void AnswerPaidForTest(bool paid) {
			answerPaid = paid;
		}
	}
}
