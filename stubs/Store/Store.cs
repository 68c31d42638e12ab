// Stand-in for the store (billing) plug-in that unibillpoker buys the chip packs through: the
// product list of the six packs, and a purchase that always answers unpaid. Only a test's own
// call to PassNext lets the next purchase be paid.
using System;

namespace Billing
{
	public static class Store
	{
		// The chips of each pack, in the order of the buy-more window's buttons.
		public static readonly long[] packChips = { 5000, 20000, 50000, 100000, 500000, 1000000 };

		static bool passNext;

		public static void PassNext() { passNext = true; }

		// Answers at once: paid with the pack's chips, or failed.
		public static void Purchase(int pack, Action<long> paid, Action failed)
		{
			bool pass = passNext;
			passNext = false;
			Console.WriteLine("[store] purchase of pack " + (pack + 1) + ": " + (pass ? "paid" : "unpaid"));
			if (pass) paid(packChips[pack]);
			else failed();
		}
	}
}
