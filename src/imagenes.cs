using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CaldaRen;

/// <summary>
/// Downloads an image into the Image of a UI object: the venue logo, or a category icon by its
/// icon id.
/// </summary>
public class imagenes {
	private const string URL_ICONS = "http://media.example/ws/images/iconografia/";

	public static IEnumerator dowloadImg(string url, GameObject target)
	{
		Texture2D texture = new Texture2D(1, 1, TextureFormat.DXT1, false);
		WWW www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error) || !target) {
			yield break;
		}
		www.LoadImageIntoTexture(texture);
		target.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
	}

	public static IEnumerator downloadImgEspecialPlace(string iconId, GameObject target)
	{
		return dowloadImg(URL_ICONS + iconId + ".png", target);
	}

	/// <summary>
	/// The icon of the open category list: taken from the icons already downloaded, or downloaded
	/// and kept there, then shown opaque (openMenuList hides it until it arrives).
	/// </summary>
	public static IEnumerator downloadImgEspecialPlaceCategory(string iconId, List<CategoryIcons> icons, GameObject target)
	{
		CategoryIcons icon = icons.Find(x => x.id_icon == iconId);
		if (icon == null) {
			Texture2D texture = new Texture2D(1, 1, TextureFormat.DXT1, false);
			WWW www = new WWW(URL_ICONS + iconId + ".png");
			yield return www;
			if (!string.IsNullOrEmpty(www.error)) {
				yield break;
			}
			www.LoadImageIntoTexture(texture);
			icon = new CategoryIcons();
			icon.id_icon = iconId;
			icon.img_conteiner = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
			icons.Add(icon);
		}
		if (target) {
			target.GetComponent<Image>().sprite = icon.img_conteiner;
			target.GetComponent<Image>().color = ManejoDeDatos.setColorTransparency(1f, target);
		}
	}
}
