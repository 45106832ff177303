using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Datos de la sesion en el objeto "sceneDataComunication": los llena el inicio y los leen todas
/// las escenas. El objeto se mantiene entre escenas; si Piso1 se carga de nuevo (restartUnity) la
/// sesion nueva reemplaza a la anterior. Un segundo componente en el mismo objeto no cambia nada.
/// </summary>
public class SceneDataContainer : MonoBehaviour {
	public string sesion_uid;
	public string sesion_token;
	public string sesion_big_surface_id;
	public string sesionServType;
	public string urlEstructure;
	public string local_objetivo_dalveza;
	public string sensorCompass;
	public string sensorGyro;
	public bool queue;
	public Coordinate coordenadasOriginales;
	public Multivirtualtour colaRecorridos;
	public Dictionary<string, DataBigSurface> dataBigSurface = new Dictionary<string, DataBigSurface>();
	public List<WrapperDataPrizesActives> premios_de_gransuperficie_class_1;
	public List<WrapperDataPrizesActives> premios_de_gransuperficie_class_2;
	public List<WrapperBigSurfaceAreas> PisosGS;

	// escena -> escena anterior
	public static Dictionary<string, string> sesionDataPreferences = new Dictionary<string, string>();
	// idioma que envia el host con u_get_language
	public static string sesionLanguage = "es";
	public static Dictionary<string, WordMultiLanguage> wordsMultiLanguage = loadWords();

	private static SceneDataContainer kept;

	void Awake()
	{
		if (kept != null && kept.gameObject == gameObject) {
			return;
		}
		if (kept != null) {
			kept.gameObject.SetActive(false);
			Destroy(kept.gameObject);
		}
		kept = this;
		DontDestroyOnLoad(gameObject);
	}

	private static Dictionary<string, WordMultiLanguage> loadWords()
	{
		string path = Path.Combine(Path.GetDirectoryName(typeof(SceneDataContainer).Assembly.Location), "Resources", "words.json");
		var phrases = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
		var words = new Dictionary<string, WordMultiLanguage>();
		foreach (var phrase in phrases) {
			words[phrase.Key] = new WordMultiLanguage(phrase.Value);
		}
		return words;
	}
}

/// <summary>
/// Una frase en cada idioma; getWord da la del idioma de la sesion, o la de "es" si no la tiene.
/// </summary>
public class WordMultiLanguage {
	private Dictionary<string, string> languages;

	public WordMultiLanguage(Dictionary<string, string> _languages)
	{
		languages = _languages;
	}

	public string getWord()
	{
		string word;
		if (SceneDataContainer.sesionLanguage != null && languages.TryGetValue(SceneDataContainer.sesionLanguage, out word)) {
			return word;
		}
		return languages["es"];
	}
}
