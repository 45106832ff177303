/*
 * Builds a horizontal scroll list with one floor button per child of cnt_levels and tracks the
 * chosen floor. The item nearest the scroll view's centre, or a tapped item, is moved to the
 * centre, the shutter takes its size, and the scene object for that floor shows its mesh.
 * startLevelSelection must run first, because it finds the UI and fills the lists every other
 * method uses. The confirm button passes the floor to RoleScene and hides the view, and
 * toCorrectLevel rebuilds the list and rewires that button for use while running.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ElegirPiso : MonoBehaviour {
	GameObject this_view;
	List<Transform> info_levels;
	List<Transform> levelsItems;

	/// <summary>
	/// Scene objects are found by the names "1", "2", and so on, so n_levels[k] is floor k+1 and
	/// piso_actual must stay between 1 and the level count.
	/// </summary>
	List<GameObject> n_levels;
	/// <summary>
	/// This is the 1-based selected floor; the alignElements overloads set it from the centred
	/// item's DataItemSelectLevel.
	/// </summary>
	int piso_actual;
	public bool estado_selector_de_pisos;

	Button btnSelectLevel;
	ScrollRect scrollRect;
	Transform scrollContent;
	RectTransform shutter;

	public void startLevelSelection ()
	{
		btnSelectLevel = CaldaRen.Utilities.findOnScene ("btnSelectLevel")
			.GetComponent<Button> ();
		scrollRect = CaldaRen.Utilities.findOnScene ("selectLevelContainer")
			.GetComponent<ScrollRect>();
		shutter = CaldaRen.Utilities.findOnScene ("shutter")
			.GetComponent<RectTransform>();

		scrollContent = scrollRect.content;

			//Lista de los niveles
			info_levels = new List<Transform> ();
			n_levels = new List<GameObject> ();
			Transform cnt_levels = buscarObjetosEnLaEscena ("cnt_levels").transform;

			// Each child of cnt_levels describes one floor, in child order.
			for (int x=0; x<cnt_levels.childCount; x++) {
				info_levels.Add (cnt_levels.GetChild (x));
			}

			this_view = buscarObjetosEnLaEscena ("view_select_level");
		
		levelsItems = new List<Transform> ();

			//Instanciando los items
			for (int x = 0; x < info_levels.Count; x++) {
				n_levels.Add (CaldaRen.Utilities
					.findOnScene ("" + (x + 1)));

				//Create prefab object
				GameObject goItemSelectLevel = 
					Instantiate<GameObject> (
						Resources.Load<GameObject> ("prefabs/itemSelectLevel")
					);

				//Get level int value
				int goLevel = int.Parse(info_levels [x].name.Substring (4));

				//Create and Assig this level o goItemSelectLevel Data
				DataItemSelectLevel tDataLevel = 
					goItemSelectLevel.AddComponent<DataItemSelectLevel>();
				// myLevel is parsed from the level object's name after its first four characters,
				// so a four-character prefix followed by 3 gives 3. A shorter or non-numeric name
				// makes Substring or int.Parse throw.
				tDataLevel.myLevel = goLevel;

				//Asignar valor de texto a objeto
				goItemSelectLevel.transform.
				Find ("lblLevel").GetComponent<Text> ().text=
					"" + info_levels[x].GetChild (0).name;
				// Agregar Listener al boton btn

				goItemSelectLevel.GetComponent<Button>().
				onClick.AddListener(
					() =>
				{	alignElements (goItemSelectLevel.transform);}
				);
				//Add item li to list level items list
				levelsItems.Add (goItemSelectLevel.transform);
				//Add to content view
				goItemSelectLevel.transform.SetParent (scrollContent);
				// SetParent keeps world scale by default, so local scale is reset to 1 to keep the
				// prefab's own size inside the content.
				goItemSelectLevel.transform.localScale = new Vector3 (1,1, 1);
			}

		// Btn acache level
		btnSelectLevel.onClick.AddListener(
			() =>{	
				assingLevelDone ();			
			}
		);

		//Activar y reactivar contenedor
		scrollContent.gameObject.SetActive (false);
		// Toggling the container and the view off and on, with ForceUpdateCanvases between,
		// refreshes the layout so item positions are current before alignElements reads them.
		scrollContent.gameObject.SetActive (true);
		Canvas.ForceUpdateCanvases ();
		//Activar y reactiavr view
		scrollRect.gameObject.SetActive (false);
		scrollRect.gameObject.SetActive (true);

			// Starting at floor 1 lets the first alignElements hide n_levels[0] before it shows
			// the nearest item's floor.
			piso_actual = 1;
			
		estado_selector_de_pisos = true;
		scrollRect.GetComponent<EventEndDrag> ().startLevelSelector (this.gameObject);
		alignElements ();

	}

	public GameObject buscarObjetosEnLaEscena(string nombre){
		return GameObject.Find (nombre);
	}

	public void assingLevelDone(){
		GetComponent<RoleScene> ().assingLevelDone (piso_actual);
		n_levels [piso_actual-1].GetComponent<MeshRenderer> ().enabled = false;
		this_view.SetActive (false);
		estado_selector_de_pisos = false;
	}

	public void assingLevelDoneInRun(){
		GetComponent<RoleScene> ().assingLevelDoneInRun (piso_actual);
		n_levels [piso_actual-1].GetComponent<MeshRenderer> ().enabled = false;
		this_view.SetActive (false);
		estado_selector_de_pisos = false;
	}

	public void toCorrectLevel(){

		//Destroy all content
		for (int x = 0; x < scrollContent.childCount; x++) {
			// Destroy is deferred to the end of the frame, so childCount stays fixed during this
			// loop and every old item is removed.
			Destroy (scrollContent.GetChild (x).gameObject);
		}
		//Clear list
		levelsItems.Clear();
		n_levels.Clear();

		//Create again
		//Instanciando los items
		for (int x = 0; x < info_levels.Count; x++) {
			n_levels.Add (CaldaRen.Utilities
				.findOnScene ("" + (x + 1)));

			//Create prefab object
			GameObject goItemSelectLevel = 
				Instantiate<GameObject> (
					Resources.Load<GameObject> ("prefabs/itemSelectLevel")
				);

			//Get level int value
			int goLevel = int.Parse(info_levels [x].name.Substring (4));

			//Create and Assig this level o goItemSelectLevel Data
			DataItemSelectLevel tDataLevel = 
				goItemSelectLevel.AddComponent<DataItemSelectLevel>();
			tDataLevel.myLevel = goLevel;

			//Asignar valor de texto a objeto
			goItemSelectLevel.transform.
			Find ("lblLevel").GetComponent<Text> ().text=
				"" + info_levels[x].GetChild (0).name;
			// Agregar Listener al boton btn

			goItemSelectLevel.GetComponent<Button>().
			onClick.AddListener(
				() =>
			{	alignElements (goItemSelectLevel.transform);}
			);
			//Add item li to list level items list
			levelsItems.Add (goItemSelectLevel.transform);
			//Add to content view
			goItemSelectLevel.transform.SetParent (scrollContent);
			goItemSelectLevel.transform.localScale = new Vector3 (1,1, 1);
		}
		// Listeners are cleared first, so one click confirms once through assingLevelDoneInRun
		// instead of also running assingLevelDone.
		btnSelectLevel.onClick.RemoveAllListeners ();
		btnSelectLevel.onClick.AddListener(
			() =>{	
				assingLevelDoneInRun ();
			}
		);

		//Activar y reactivar contenedor
		scrollContent.gameObject.SetActive (false);
		scrollContent.gameObject.SetActive (true);
		Canvas.ForceUpdateCanvases ();
		//Activar y reactiavr view
		scrollRect.gameObject.SetActive (false);
		scrollRect.gameObject.SetActive (true);

		// Shows the mesh of the floor still selected, since the rebuild does not re-centre the
		// list.
		n_levels [piso_actual - 1].GetComponent<MeshRenderer> ().enabled = true;
	}

	/// <summary>
	/// Picks the item nearest the scroll view's centre and shifts the content along x by their
	/// distance, so that item lands in the centre. For example, an item at x 120 with the centre at
	/// x 100 gives a distance of 20; the item is right of centre, so the content moves 20 to the
	/// left.
	/// </summary>
	public void alignElements(){
		Transform mostNearTransform = CaldaRen.Utilities.
			getMostNearTransform (levelsItems, scrollRect.transform);

		float distance = Vector3.Distance (
			mostNearTransform.position, scrollRect.transform.position
		);
		if (mostNearTransform.position.x < scrollRect.transform.position.x) {
			scrollContent.position = new Vector3 (
				scrollContent.position.x + distance, 
				scrollContent.position.y, 
				scrollContent.position.z);
		} else {
			scrollContent.position = new Vector3 (
				scrollContent.position.x - distance, 
				scrollContent.position.y, 
				scrollContent.position.z);
		}
		//Colocar nivel activo
		n_levels [piso_actual-1].GetComponent<MeshRenderer> ().enabled = false;
		// The previous floor's mesh is hidden first; then the shutter is sized to the centred
		// item, and the new floor's mesh is shown.
		shutter.sizeDelta = mostNearTransform.GetComponent
			<RectTransform> ().sizeDelta;
		piso_actual = mostNearTransform.GetComponent<DataItemSelectLevel> ().myLevel;
		n_levels [piso_actual-1].GetComponent<MeshRenderer> ().enabled = true;
	}

	/// <summary>
	/// Does the same centring as alignElements(), but for a tapped item instead of the nearest one;
	/// each item's click listener calls it with that item's own transform.
	/// </summary>
	public void alignElements(Transform objetive){
		float distance = Vector3.Distance (
			objetive.position, scrollRect.transform.position
		);
		if (objetive.position.x < scrollRect.transform.position.x) {
			scrollContent.position = new Vector3 (
				scrollContent.position.x + distance, 
				scrollContent.position.y, 
				scrollContent.position.z);
		} else {
			scrollContent.position = new Vector3 (
				scrollContent.position.x - distance, 
				scrollContent.position.y, 
				scrollContent.position.z);
		}

		//Colocar nivel activo
		n_levels[piso_actual-1].GetComponent<MeshRenderer>().enabled = false;
		shutter.sizeDelta = objetive.GetComponent<RectTransform> ().sizeDelta;
		piso_actual = objetive.GetComponent<DataItemSelectLevel> ().myLevel;
		n_levels [piso_actual-1].GetComponent<MeshRenderer> ().enabled= true;
	}
}
