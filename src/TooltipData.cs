/*
 * Keeps an object turned toward the user by rotating it whenever DelegateManager reports a new
 * user position, listening only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Networking;

public class TooltipData : MonoBehaviour {

    public string url_logo;
    public string idCompany;
    public bool solicitud_descarga;
    public bool have_frontal;

    private void OnEnable()
    {
       DelegateManager.onUserWasMoved += new DelegateManager._onUserWasMoved(lookAtUser);
    }

    private void OnDisable()
    {
        // Removing a freshly created delegate works because delegates compare equal by target and
        // method.
        DelegateManager.onUserWasMoved -= new DelegateManager._onUserWasMoved(lookAtUser);
    }

    private void lookAtUser(Vector3 userPoint)
    {
        this.gameObject.transform.LookAt(userPoint);
    }
}
