/*
 * Shows or hides the parts of a sign when colliders tagged "objetivo" enter or leave this trigger.
 * On entry, the sign is found by the collider's name plus "_letrero". It is shown only when the
 * place's level matches the scene controller's current level, and its logo download is requested
 * once, tracked by a flag on the sign's TooltipData. On exit, the same four renderers are hidden.
 */
using UnityEngine;

public class RadioDetectMultiNivel : MonoBehaviour
{
    public GameObject event_s;

    public bool UseRadioDetect = false;
    void Start()
    {
        // Start clears the flag, so detection stays off until other code sets UseRadioDetect after
        // Start, whatever the Inspector holds.
        UseRadioDetect = false;
    }
    void OnTriggerEnter(Collider coll)
    {
        if (!UseRadioDetect) return;
        if (coll.tag == "objetivo")
        {
            RoleScene sceneController;
            sceneController = GameObject.Find("SceneController").GetComponent<RoleScene>();
            // For example, a place at level 2 entering while the current level is 3 leaves its
            // sign untouched.
            int level_place = coll.GetComponent<places_info>().level;
            int current_level = sceneController.getCurrentLevel();
            GameObject letrero = CaldaRen.Utilities.findOnScene(coll.name + "_letrero");

            if (letrero != null)
            {
                if (level_place == current_level)
                {
                    // solicitud_descarga marks the request as sent, so entering the trigger again
                    // does not ask for the logo again.
                    if (!letrero.GetComponent<TooltipData>().solicitud_descarga)
                    {
                        GameObject sceneController_gameobject = CaldaRen.Utilities.findOnScene("SceneController");
                        if (sceneController_gameobject)
                        {
                            sceneController_gameobject.GetComponent<RoleScene>().dowloadImgPlaceLogoExterna(coll.name + "logo", letrero.GetComponent<TooltipData>().url_logo);
                        }
                        else
                        {
                            Debug.LogError("Objeto no encontrado");
                        }
                        // The flag is set even when SceneController was not found, so a later
                        // entry makes no new request.
                        letrero.GetComponent<TooltipData>().solicitud_descarga = true;
                    }


                    Transform globo = letrero.transform.Find("globo");
                    Transform label3d = letrero.transform.Find("lbl");
                    Transform cola = letrero.transform.Find("cola");
                    Transform container_logo = letrero.transform.Find("logo_container");

                    // Balloon, tail, label and logo container are turned on together;
                    // OnTriggerExit turns off the same four.
                    container_logo.GetComponent<MeshRenderer>().enabled = true;
                    cola.GetComponent<SpriteRenderer>().enabled = true;
                    globo.GetComponent<SpriteRenderer>().enabled = true;
                    label3d.GetComponent<MeshRenderer>().enabled = true;


                }

            }

        }

    }

    /// <summary>
    /// Hiding does not compare levels, so a sign shown at any level is hidden when its collider
    /// leaves.
    /// </summary>
    void OnTriggerExit(Collider coll)
    {
        if (!UseRadioDetect) return;
        if (coll.tag == "objetivo")
        {
            GameObject letrero = GameObject.Find(coll.name + "_letrero");

            if (letrero != null)
            {
                Transform globo = letrero.transform.Find("globo");
                Transform label3d = letrero.transform.Find("lbl");
                Transform cola = letrero.transform.Find("cola");
                Transform container_logo = letrero.transform.Find("logo_container");


                container_logo.GetComponent<MeshRenderer>().enabled = false;
                cola.GetComponent<SpriteRenderer>().enabled = false;
                globo.GetComponent<SpriteRenderer>().enabled = false;
                label3d.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }
}
