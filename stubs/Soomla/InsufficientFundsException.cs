// Stand-in for Soomla's InsufficientFundsException: thrown when the paying item's balance is below the price.
using System;

namespace Soomla.Store
{
	public class InsufficientFundsException : Exception
	{
		public InsufficientFundsException(string itemId)
			: base("Not enough " + itemId + " to pay for this item")
		{
		}
	}
}
