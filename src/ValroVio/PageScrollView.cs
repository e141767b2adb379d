using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Pages of the level select screen: each child of this transform is one page. Its scroll bar
	/// follows the page shown.
	/// </summary>
	public class PageScrollView : MonoBehaviour
	{
		public UISlider horizontalScrollBar;

		int page;

		public int NumPages()
		{
			return transform.childCount;
		}

		public int GetPage()
		{
			return page;
		}

		public void SetPage(int index)
		{
			page = Mathf.Clamp(index, 0, Mathf.Max(NumPages() - 1, 0));
			if (horizontalScrollBar != null)
			{
				horizontalScrollBar.value = (float)page / (float)NumPages();
			}
		}

		public bool HasNextPage()
		{
			return page < NumPages() - 1;
		}

		public bool HasPrevPage()
		{
			return page > 0;
		}

		public void NextPage()
		{
			SetPage(page + 1);
		}

		public void PreviousPage()
		{
			SetPage(page - 1);
		}
	}
}
