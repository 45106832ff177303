/*
 * Static event hub: a producer calls a set method with fresh data, and every subscribed handler
 * receives it synchronously. No instance of this component is needed. Each set method checks for
 * subscribers first, because invoking a null event throws; with none, the data is simply dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class DelegateManager : MonoBehaviour {

	public delegate void _onGetBigSurfacePlaces(List<Locales> thisBigSurfacePlaces);
	public delegate void _onGetPlaceFromBigCompany (PlaceFromBigCompany placeBigCompany);
	public delegate void _onGetPlaceFromCompanySub (PlaceFromCompanySub placeComSub);
	public delegate void _onUserWasMoved(Vector3 lookAtPoint);
	public delegate void _onDataAssetBundle (DataAssetBundle version);
	public delegate void _onDataAwards (List<WrapperDataPrizesActives> awardsLit, string classAward);
	public delegate void _onAreasBigSurface (List<WrapperBigSurfaceAreas> bigSurfaceAreas);
	public delegate void _onReceiveDataFromServer (string path, string directory);

	/// <summary>
	/// Being static, these events keep their handlers across scene loads until each handler is
	/// removed with -=.
	/// </summary>
	public static event _onGetBigSurfacePlaces onGetBigSurfacePlaces;
	public static event _onGetPlaceFromBigCompany onGetPlaceBigCompany;
	public static event _onGetPlaceFromCompanySub onGetPlaceCompanySub;
	public static event _onUserWasMoved onUserWasMoved;
	public static event _onDataAssetBundle onDataAssetBundle;
	public static event _onDataAwards onDataAwards;
	public static event _onAreasBigSurface onAreasBigSurface;
	public static event _onReceiveDataFromServer onReceiveDataFromServer;

	/// <summary>
	/// Handlers run in subscription order on the caller's thread, so a handler that throws stops
	/// the remaining ones and the exception reaches the caller.
	/// </summary>
	public static void setPlacesOfBigSurface (List<Locales> thisBigSurfacePlaces)
	{
		if (onGetBigSurfacePlaces != null) {
			onGetBigSurfacePlaces (thisBigSurfacePlaces);
		}
	}

	public static void setPlaceFromBigCompany (PlaceFromBigCompany placeBigCompany)
	{
		if (onGetPlaceBigCompany != null) {
			onGetPlaceBigCompany (placeBigCompany);
		}
	}

	public static void setPlaceFromCompanySub (PlaceFromCompanySub placeComSub)
	{
		if (onGetPlaceCompanySub != null) {
			onGetPlaceCompanySub (placeComSub);
		}
	}

	public static void setPointToLook (Vector3 lookAtPoint)
	{
		if (onUserWasMoved != null) {
			onUserWasMoved (lookAtPoint);
		}
	}

	public static void setDataAssetBundleScene (DataAssetBundle version)
	{
		if (onDataAssetBundle != null) {
			onDataAssetBundle (version);
		}
	}

	public static void setDataAwards (List<WrapperDataPrizesActives> awardsLit, string classAward)
	{
		if (onDataAwards != null) {
			onDataAwards (awardsLit, classAward);
		}
	}

	/// <summary>
	/// Unlike the other raisers, this one logs when nobody has subscribed, which makes a missing
	/// listener for area data visible in the console.
	/// </summary>
	public static void setBigSurfaceAreas (List<WrapperBigSurfaceAreas> bigSurfaceAreas)
	{
		if (onAreasBigSurface != null) {
			onAreasBigSurface (bigSurfaceAreas);
		} else {
			Debug.Log ("DELEGADO SIN SUSCRPCIONES");
		}
	}

	public static void setDataFromServer (string path, string directory)
	{
		if (onReceiveDataFromServer != null) {
			onReceiveDataFromServer (path, directory);
		}
	}
}
