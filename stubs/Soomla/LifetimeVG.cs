// Stand-in for Soomla's LifetimeVG: a good owned once (balance 0 or 1); an owned one is not bought again.
namespace Soomla.Store
{
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}

		internal override bool CanBuy()
		{
			return ReadBalance() < 1;
		}

		internal override void Give(int amount)
		{
			if (amount > 0)
			{
				Change(1);
			}
		}

		internal override void Take(int amount)
		{
			if (amount > 0)
			{
				Change(0);
			}
		}
	}
}
