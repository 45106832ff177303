/*
 * Pairs an icon id with the sprite to show for it.
 */
using System;
using UnityEngine;

namespace CaldaRen
{
	[Serializable]
	public class CategoryIcons
	{
		public string id_icon;
		public Sprite img_conteiner;
	}
}
