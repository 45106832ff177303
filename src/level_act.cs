using UnityEngine;

/// <summary>
/// Floor the user is on (1-based); 0 means no floor known yet.
/// </summary>
public class level_act : MonoBehaviour {
	int lvl_act;

	public int get_lvl_act () {
		return lvl_act;
	}

	public void setCurrentLevel (int level) {
		lvl_act = level;
	}
}
