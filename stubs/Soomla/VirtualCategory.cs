// Stand-in for Soomla's VirtualCategory: a name and the ids of the goods in it.
using System.Collections.Generic;

namespace Soomla.Store
{
	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds)
		{
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}
}
