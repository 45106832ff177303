/*
 * Passes the end of a drag to the ElegirPiso component on a stored object, once startLevelSelector
 * has supplied it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventEndDrag : MonoBehaviour, IEndDragHandler
{

    private bool isEnabled = false;

    //referencia
    public GameObject ejegirPiso = null;


    public void startLevelSelector(GameObject _ejegirPiso)
    {
        isEnabled = true;
        ejegirPiso = _ejegirPiso;
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
        // Drags that end before startLevelSelector has run are ignored.
        if (isEnabled)
        {
            ejegirPiso.GetComponent<ElegirPiso>().alignElements();
        }
    }
}
