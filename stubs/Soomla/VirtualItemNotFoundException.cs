// Stand-in for Soomla's VirtualItemNotFoundException: thrown for an item id the store does not know.
using System;

namespace Soomla.Store
{
	public class VirtualItemNotFoundException : Exception
	{
		public VirtualItemNotFoundException(string itemId)
			: base("Virtual item was not found when searching with itemId=" + itemId)
		{
		}
	}
}
