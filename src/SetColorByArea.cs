/*
 * Colors a floor area while the object named "nav_detect_level" is inside this trigger, and greys
 * it again when it leaves. Start builds a clip table and a name-to-color list. OnTriggerEnter
 * looks up this object's name in that list, paints the material of the scene object named this
 * name plus "1", records the name in currentCollision and, depending on the RoleScene mode, asks
 * the scene to talk. OnTriggerExit greys that material only after this instance's own enter has
 * recorded its name. Areas named "ColNeu" and "ColNeu1" are skipped by both handlers.
 */
using UnityEngine;
using CaldaRen;
using System.Collections.Generic;

public class SetColorByArea : MonoBehaviour
{
    Color32 SueloArea;
    
    Material SueloMaterial;
    List<ColorByArea> colores;
    string currentCollision = string.Empty;
    Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
        
	// Use this for initialization
	void Start () {
        // Dictionary.Add throws on a repeated key, so each clip name can be added only once;
        // Resources.Load gives null when no asset exists at that path.
        audioClips.Add("ColExt", Resources.Load<AudioClip>("audio/ColExt"));
        audioClips.Add("ColJar", Resources.Load<AudioClip>("audio/ColJar"));
        audioClips.Add("ColInt", Resources.Load<AudioClip>("audio/ColInt"));
        audioClips.Add("ColPyP", Resources.Load<AudioClip>("audio/ColPyP"));
        audioClips.Add("ColFer", Resources.Load<AudioClip>("audio/ColFer"));
        audioClips.Add("ColAut", Resources.Load<AudioClip>("audio/ColAut"));
        audioClips.Add("ColIlu", Resources.Load<AudioClip>("audio/ColIlu"));
        audioClips.Add("ColElec", Resources.Load<AudioClip>("audio/ColElec"));
        audioClips.Add("ColHog", Resources.Load<AudioClip>("audio/ColHog"));
        audioClips.Add("ColDec", Resources.Load<AudioClip>("audio/ColDec"));
        
        
        // Entries are searched in order by substring, so their order matters. Several areas share
        // a color, and the two neutral entries have alpha 0.
        colores = new List<ColorByArea>
        {
            new ColorByArea("ColExt", new Color32(214, 34, 39, 255)),
            new ColorByArea("ColJar", new Color32(240, 225, 25, 255)),
            new ColorByArea("ColInt", new Color32(46, 112, 200, 255)),
            new ColorByArea("ColPyP", new Color32(6, 160, 122, 255)),
            new ColorByArea("ColFer", new Color32(6, 160, 42, 255)),
            new ColorByArea("ColAut", new Color32(250, 155, 0, 255)),
            new ColorByArea("ColIlu", new Color32(213, 35, 109, 255)),
            new ColorByArea("ColElec", new Color32(112, 34, 182, 255)),
            new ColorByArea("ColHog", new Color32(36, 70, 154, 255)),
            new ColorByArea("ColDec", new Color32(158, 15, 139, 255)),
            new ColorByArea("ColFem", new Color32(56, 54, 104, 255)),
            new ColorByArea("ColMas", new Color32(48, 106, 144, 255)),
            new ColorByArea("ColMas1", new Color32(48, 106, 144, 255)),
            new ColorByArea("ColZap", new Color32(11, 55, 68, 255)),
            new ColorByArea("ColDep", new Color32(175, 201, 65, 255)),
            new ColorByArea("ColTec", new Color32(10, 54, 67, 255)),
            new ColorByArea("ColCar", new Color32(234, 81, 83, 255)),
            new ColorByArea("ColCom", new Color32(249, 187, 74, 255)),
            new ColorByArea("ColMer", new Color32(244, 151, 56, 255)),
            new ColorByArea("ColMer1", new Color32(244, 151, 56, 255)),
            new ColorByArea("ColFar", new Color32(30, 183, 197, 255)),
            new ColorByArea("ColFer", new Color32(168, 188, 193, 255)),
            new ColorByArea("ColNeu", new Color32(5, 19, 31, 000)),
            new ColorByArea("ColNeu1", new Color32(5, 19, 31, 000))

        };
    }


    private void OnTriggerEnter(Collider other)
    {
        if(other.name == "nav_detect_level")
        {
            // Picks the first entry whose zona contains this object's name. For example, "ColMas"
            // matches the "ColMas" entry before "ColMas1", and "ColFer" resolves to (6,160,42)
            // because that entry comes before the later "ColFer" one. With no match, Find returns
            // a default struct, whose color is (0,0,0,0).
            SueloArea = colores.Find(x => x.zona.Contains(this.name)).color;
            if (!(this.name == "ColNeu" || this.name == "ColNeu1"))
            {
                // Recorded so OnTriggerExit only greys the floor after this instance has colored
                // it.
                currentCollision = this.name;
                // The painted object is this area's name with "1" appended, for example ColExt
                // gives ColExt1. Renderer.material returns that renderer's own material instance,
                // so only that floor changes.
                SueloMaterial = Utilities.findOnScene(this.name + "1").GetComponent<Renderer>().material;

                SueloMaterial.color = SueloArea;
                RoleScene Scene = GameObject.Find("SceneController").GetComponent<RoleScene>();
                // In mode 1 with type 0, the scene talks only when VirtualTourSL reports
                // construido. Mode 3 always talks. Any other mode only recolors the floor.
                switch (Scene.modeScene)
                {
                    case 1:
                        if (Scene.type == 0)
                        {
                            if (GameObject.Find("SceneController").GetComponent<VirtualTourSL>().construido)
                            {
                                Debug.LogError("Esta mierda no tenia que entrar aqui" + GameObject.Find("SceneController").GetComponent<VirtualTourSL>().ajusteManualUsuario);
                                // Passes this area's object name to the scene.
                                Scene.talk(name);
                            }
                            else
                            {
                                Debug.LogError("todo bien");
                                
                            }
                        }
                        break;

                    case 3:
                        Scene.talk(name);
                        Debug.LogError("hablando");
                        break;
                    default:
                        break;

                }
                
            }
        }
        
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.name == "nav_detect_level")
        {
            if (!(this.name == "ColNeu" || this.name == "ColNeu1"))
            {
                // Prevents greying a floor this instance never colored, because currentCollision
                // stays empty until an enter has run.
                if(this.name == currentCollision)
                {
                    SueloMaterial = Utilities.findOnScene(this.name + "1").GetComponent<Renderer>().material;

                    // "_Color" is the property Material.color writes, so this undoes the enter
                    // color with a fixed grey of 190.
                    SueloMaterial.SetColor("_Color", new Color32(190, 190, 190, 255));
                }
            }
        }
    }
        
}
public struct ColorByArea
{
    public ColorByArea(string zona, Color32 color)
    {
        this.zona = zona; this.color = color;
    }
    public string zona;
    public Color32 color;
};
