// Stand-in for Soomla's SingleUseVG: a consumable good; each one given adds 1 to its balance.
namespace Soomla.Store
{
	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}

		internal override void Give(int amount)
		{
			Change(ReadBalance() + amount);
		}

		internal override void Take(int amount)
		{
			Change(ReadBalance() - amount);
		}
	}
}
