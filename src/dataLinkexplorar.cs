using UnityEngine;

/// <summary>
/// Holds the data for one explore link, including its 360 URL and company id.
/// </summary>
public class dataLinkexplorar : MonoBehaviour
{
    public int classObjectAr;
    public int type;

    public string url_360;
    public string idCompanyLink;
    // Start is called before the first frame update
    void Start()
    {
        
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
