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
        if (coll.tag == "objetivo" && useRadioDetect)
        {
            GameObject globo_text = GameObject.Find(coll.name + "_letrero");
            if (globo_text != null)
            {
                if (!globo_text.GetComponent<TooltipData>().solicitud_descarga)
                {
                    /*LLamada a script para descargar los logos de los biescaneables*/
                    GameObject SceneController = GameObject.Find("SceneController");
                    SceneController.GetComponent<RoleScene>().dowloadImgPlaceLogoExterna(coll.name, "logo", globo_text.GetComponent<TooltipData>().url_logo);
                    globo_text.GetComponent<TooltipData>().solicitud_descarga = true;
                }
                Transform gobtx = globo_text.transform.Find("globo");
                Transform lblgbt = globo_text.transform.Find("lbl");
                Transform ws = globo_text.transform.Find("cola");
                Transform logoGbt = globo_text.transform.Find("logo_container");
                logoGbt.GetComponent<MeshRenderer>().enabled = true;
                ws.GetComponent<SpriteRenderer>().enabled = true;
                gobtx.GetComponent<SpriteRenderer>().enabled = true;
                lblgbt.GetComponent<MeshRenderer>().enabled = true;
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
                Transform gobtx = globo_text.transform.Find("globo");
                Transform lblgbt = globo_text.transform.Find("lbl");
                Transform ws = globo_text.transform.Find("cola");
                Transform logoGbt = globo_text.transform.Find("logo_container");
                logoGbt.GetComponent<MeshRenderer>().enabled = false;
                ws.GetComponent<SpriteRenderer>().enabled = false;
                gobtx.GetComponent<SpriteRenderer>().enabled = false;
                lblgbt.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
