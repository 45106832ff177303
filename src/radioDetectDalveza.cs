/*
 * Shows and hides the floating label of a target as its collider enters and leaves this object's
 * trigger. Each label is a scene object named after the target plus _letrero, with children globo,
 * lbl, cola and logo_container whose renderers are toggled. On a target's first entry, a logo
 * download is requested through RoleScene, and TooltipData.solicitud_descarga is set so later
 * entries skip the request. Nothing reacts until useRadioDetect is set, which Start clears.
 */
using UnityEngine;

public class radioDetectDalveza : MonoBehaviour
{
    public GameObject event_s;
    public bool useRadioDetect;

    // Use this for initialization
    void Start()
    {
        this.useRadioDetect = false;
    }

    void OnTriggerEnter(Collider coll)
    {
        // Entry counts only colliders tagged objetivo. Exit has no tag check, so any collider with
        // a matching _letrero object hides it.
        if (coll.tag == "objetivo" && useRadioDetect)
        {
            // GameObject.Find returns only active objects, so a label object that is inactive is
            // skipped.
            GameObject globo_text = GameObject.Find(coll.name + "_letrero");
            if (globo_text != null)
            {
                if (!globo_text.GetComponent<TooltipData>().solicitud_descarga)
                {
                    /*LLamada a script para descargar los logos de los biescaneables*/
                    GameObject SceneController = GameObject.Find("SceneController");
                    // Requires an active object named SceneController carrying RoleScene; the
                    // label's url_logo is passed as the logo address.
                    SceneController.GetComponent<RoleScene>().dowloadImgPlaceLogoExterna(coll.name, "logo", globo_text.GetComponent<TooltipData>().url_logo);
                    globo_text.GetComponent<TooltipData>().solicitud_descarga = true;
                }
                // Each child must exist with the renderer type used below, since Transform.Find
                // returns null for a missing child.
                Transform globo = globo_text.transform.Find("globo");
                Transform label3d = globo_text.transform.Find("lbl");
                Transform cola = globo_text.transform.Find("cola");
                Transform container_logo = globo_text.transform.Find("logo_container");
                container_logo.GetComponent<MeshRenderer>().enabled = true;
                cola.GetComponent<SpriteRenderer>().enabled = true;
                globo.GetComponent<SpriteRenderer>().enabled = true;
                label3d.GetComponent<MeshRenderer>().enabled = true;
            }
        }
    }

    void OnTriggerStay(Collider coll)
    {

    }

    void OnTriggerExit(Collider coll)
    {
        if (useRadioDetect)
        {

            GameObject globo_text = GameObject.Find(coll.name + "_letrero");
            if (globo_text != null)
            {
                Transform globo = globo_text.transform.Find("globo");
                Transform label3d = globo_text.transform.Find("lbl");
                Transform cola = globo_text.transform.Find("cola");
                Transform container_logo = globo_text.transform.Find("logo_container");
                container_logo.GetComponent<MeshRenderer>().enabled = false;
                cola.GetComponent<SpriteRenderer>().enabled = false;
                globo.GetComponent<SpriteRenderer>().enabled = false;
                label3d.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
