using System.Collections.Generic;
using UnityEngine;

namespace CaldaRen
{
	/// <summary>
	/// The list items of one category, kept to show them again without a new request.
	/// </summary>
	public class CategoriesGroupItems
	{
		public string id_category;
		public List<GameObject> prf_item;

		public CategoriesGroupItems()
		{
		}

		public CategoriesGroupItems(string _id_category, List<GameObject> _prf_item)
		{
			id_category = _id_category;
			prf_item = _prf_item;
		}

		public void destryAllObjects()
		{
			foreach (GameObject item in prf_item)
			{
				Object.Destroy(item);
			}
		}
	}
}
