/*
 * Static helpers for toasts, spoken messages, level names, navmesh placement, nearest-object
 * search, text contrast and accent stripping. The textToSpeech overloads check the audio_speech
 * preference, look up a localized phrase by key, fill its @ placeholders and pass the result to
 * the given object's SceneController. CaldarenPreferences holds shared static input sensitivities.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using UnityEngine;
using UnityEngine.AI;

namespace CaldaRen
{
	public class Utilities
	{
		public Utilities()
		{
		}

		// ------------------- AUDIOS -------------------

		public static void makeToast(string msj, GameObject sceneController)
		{
			AndroidJavaClass playerActivity = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
			playerActivity.CallStatic("make_toast", msj);
		}

		public static void textToSpeech(string msj_indentifier, GameObject sceneController, string value)
		{
			int audioStatus = 1;
			// A missing audio_speech key counts as enabled and is stored as 1. Only a stored 1
			// lets the phrase be spoken; any other number mutes it.
			if (PlayerPrefs.HasKey("audio_speech"))
			{
				audioStatus = PlayerPrefs.GetInt("audio_speech");

			}
			else
			{
				PlayerPrefs.SetInt(("audio_speech"), 1);
			}
			if (audioStatus == 1)
			{
				string msj = SceneDataContainer.wordsMultiLanguage[msj_indentifier].getWord();
				sceneController.GetComponent<SceneController>().textToSpeech(msj.Replace("@", value));
			}
		}

		public static void textToSpeech(string msj_indentifier, GameObject sceneController, string[] value)
		{
			int valuesNum = value.Length;
			int audioStatus = 1;
			if (PlayerPrefs.HasKey("audio_speech"))
			{
				audioStatus = PlayerPrefs.GetInt("audio_speech");
			}
			else
			{
				PlayerPrefs.SetInt(("audio_speech"), 1);
			}
			if (audioStatus == 1)
			{
				string word = SceneDataContainer.wordsMultiLanguage[msj_indentifier].getWord();
				string msj = word;
				// Fills placeholders from the right with values taken from the end of the array.
				// For "@ to @" with [A, B], index 5 gets B, then index 0 gets A. Working backwards
				// keeps earlier indices valid. The array needs at least as many values as there
				// are @ signs.
				int index = word.LastIndexOf('@');
				while (index > -1)
				{
					msj = msj.Remove(index, 1).Insert(index, value[valuesNum - 1]);
					valuesNum--;
					index = index > 0 ? word.LastIndexOf('@', index - 1) : -1;
				}

				sceneController.GetComponent<SceneController>().textToSpeech(msj);
			}
		}

		public static void textToSpeech(string msj_indentifier, GameObject sceneController)
		{
			int audioStatus = 1;
			if (PlayerPrefs.HasKey("audio_speech"))
			{
				audioStatus = PlayerPrefs.GetInt("audio_speech");
			}
			else
			{
				PlayerPrefs.SetInt(("audio_speech"), 1);
			}
			if (audioStatus == 1)
			{
				string msj = SceneDataContainer.wordsMultiLanguage[msj_indentifier].getWord();
				sceneController.GetComponent<SceneController>().textToSpeech(msj);
			}
		}


		// ------------------- LEVEL -------------------

		public static string getLevelName(int level, List<Transform> listOfLevels)
		{
			// level is 1-based: level 1 reads the first child of listOfLevels[0].
			return listOfLevels[level - 1].GetChild(0).gameObject.name;
		}

		// ------------------- NAVEGANTE -------------------
		public static void moveAgentToNavmesh(NavMeshAgent nav, string tagFind, float maxRaycast)
		{
			if (nav != null)
			{
				NavMeshQueryFilter filter;
				filter = new NavMeshQueryFilter();
				// The mask selects only the named area's bit.
				filter.areaMask = 1 << NavMesh.GetAreaFromName(tagFind);
				filter.agentTypeID = -1;

				nav.enabled = true;

				NavMeshHit  hit;
				// Only agents off the navmesh are moved: first to the nearest point of that area
				// within 10000 units, otherwise to the closest edge in any area. The agent is
				// disabled while its position is set.
				if (!nav.isOnNavMesh && NavMesh.SamplePosition(nav.transform.position,out hit,10000f,filter))
				{
					Debug.Log("Nav moved");
					nav.enabled = false;
					nav.transform.position = hit.position;
					nav.enabled = true;
					Debug.Log("end nav_navegante is over navmesh");
				}
				else if (!nav.isOnNavMesh)
				{
					Debug.Log("Nav no moved, tray move nav to default");
					if (NavMesh.FindClosestEdge(nav.transform.position,out hit, NavMesh.AllAreas))
					{
						nav.enabled = false;
						nav.transform.position = hit.position;
						nav.enabled = true;
					}
					else
					{
						Debug.Log("Nav no moved, tray move nav to default");
					}
				}
			}
			
		}

		public static Transform getMostNearTransform(List<Transform> items, Transform target)
		{
			// Sorts the caller's list in place by distance to target, so its order changes. An
			// empty list makes items[0] throw.
			items.Sort((x, y) =>
			{
				float distance_x = Vector3.Distance(x.position, target.position);
				float distance_y = Vector3.Distance(y.position, target.position);
				return distance_x.CompareTo(distance_y);
			});

			return items[0];

		}

		public static GameObject findOnScene(string nombre)
		{

			return GameObject.Find(nombre);
		}

		public static Color setColorByBackGround(Color backGround, TextMesh text)
		{
			// Weighted brightness on a 0–255 scale: above 130 gives black text. Mid-gray 0.5 gives
			// 127.5 × (0.241+0.691+0.068) = 127.5, which gives white; pure green gives about 176,
			// which gives black.
			if ((((backGround.r * 255) * 0.241) + ((backGround.g * 255) * 0.691) + ((backGround.b * 255) * 0.068)) > 130)
			{
				Color textColor = Color.black;
				text.color = textColor;
				return textColor;
			}
			else
			{
				Color textColor = Color.white;
				text.color = textColor;
				return textColor;

			}
		}

		public static String removeDiacritics(string text)
		{
			// FormD splits accented letters into a base letter plus a combining mark, and dropping
			// the marks leaves the base, so canción becomes cancion. The result stays in FormD.
			var normalizedString = text.Normalize(NormalizationForm.FormD);
			var stringBuilder = new StringBuilder();

			foreach (var c in normalizedString)
			{
				var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
				if (unicodeCategory != UnicodeCategory.NonSpacingMark)
				{
					stringBuilder.Append(c);
				}
			}

			return stringBuilder.ToString().Normalize(NormalizationForm.FormD);
		}
	}

	/// <summary>
	/// Static movement, rotation and zoom sensitivities per platform and axis, all starting at 0.
	/// </summary>
	public class CaldarenPreferences
	{
		public static float xAndroidMoveSensitivity = 0;
		public static float yAndroidMoveSensitivity = 0;
		public static float xAndroidRotateSensitivity = 0;
		public static float yAndroidRotateSensitivity = 0;
		public static float xAndroidZoomSensitivity = 0;
		public static float yAndroidZoomSensitivity = 0;
		public static float xIosMoveSensitivity = 0;
		public static float yIosMoveSensitivity = 0;
		public static float xIosRotateSensitivity = 0;
		public static float yIosRotateSensitivity = 0;
		public static float xIosZoomSensitivity = 0;
		public static float yIosZoomSensitivity = 0;
	}
}
