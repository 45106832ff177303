using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CaldaRen;

/// <summary>
/// Coroutines that request the web service and raise DelegateManager's events with the parsed
/// answer. Failures go through ErrorManager: 1 no network, 3 timeout, 4 error or empty, 5 null.
/// </summary>
public class Services {

	private const string URL_QR = "http://content-host.example/qr/";

	public IEnumerator getVersionAssetBundle(string url)
	{
		return request(url, text => DelegateManager.setDataAssetBundleScene(JsonConsultas.createDataAssetBundle(text)));
	}

	public IEnumerator getPlaces(string token, string uid, string bigSurfaceId, string lon, string lat)
	{
		return request(GenerarPath.placesBigSurface(token, lon, lat, uid, bigSurfaceId),
			text => DelegateManager.setPlacesOfBigSurface(JsonConsultas.createPlaces(text, 0)));
	}

	/// <summary>
	/// Without a company id the awards of the whole big surface are asked for.
	/// </summary>
	public IEnumerator getAwards(string token, string uid, string bigCompanyId, string companyId, string state, string classAward)
	{
		string url = string.IsNullOrEmpty(companyId)
			? GenerarPath.GenerarPathToAwardsVrs3(token, uid, bigCompanyId, state, classAward)
			: GenerarPath.GenerarPathToAwardsVrs2(token, uid, bigCompanyId, companyId, state, classAward);
		return request(url, text => {
			bool listPrizesIsChanged;
			DelegateManager.setDataAwards(JsonConsultas.obtenerPremios(text, out listPrizesIsChanged), classAward);
		});
	}

	public IEnumerator getAreasBigSurface(string token, string uid, string bigSurfaceId)
	{
		return request(GenerarPath.PathToCompanyAreas(token, uid, bigSurfaceId),
			text => DelegateManager.setBigSurfaceAreas(JsonConsultas.obtenerAreas(text)));
	}

	/// <summary>
	/// The QR text names the zip on the content host; it is saved as TempData/&lt;code&gt;.zip and
	/// unpacked by the listener into TempData/&lt;code&gt;. A code with no zip gives empty strings.
	/// </summary>
	public IEnumerator getDataFromServer(string qrText)
	{
		WWW www = new WWW(URL_QR + qrText + ".zip");
		yield return www;
		if (!string.IsNullOrEmpty(www.error) || www.bytes == null || www.bytes.Length == 0) {
			DelegateManager.setDataFromServer(string.Empty, string.Empty);
			yield break;
		}
		string folder = Application.persistentDataPath + "/TempData";
		Directory.CreateDirectory(folder);
		string zipPath = folder + "/" + qrText + ".zip";
		File.WriteAllBytes(zipPath, www.bytes);
		DelegateManager.setDataFromServer(zipPath, qrText);
	}

	private IEnumerator request(string url, Action<string> onText)
	{
		WWW www = new WWW(url);
		yield return new WaitForSeconds(0.5f);
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			ErrorManager.errorManager(1);
			yield break;
		}
		int tiempoMaximoDeEspera = 15;
		while (!www.isDone && tiempoMaximoDeEspera > 0) {
			yield return new WaitForSeconds(1);
			tiempoMaximoDeEspera--;
		}
		if (!www.isDone) {
			ErrorManager.errorManager(3);
			yield break;
		}
		if (www.text == null) {
			ErrorManager.errorManager(5);
			yield break;
		}
		if (!string.IsNullOrEmpty(www.error) || www.text == string.Empty) {
			ErrorManager.errorManager(4);
			yield break;
		}
		onText(www.text);
	}
}
