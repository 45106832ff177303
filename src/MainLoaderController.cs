using UnityEngine;

/// <summary>
/// Loader animation on "mainLoader": it spins while a load runs; the stopped state (true) is the
/// one shown with the retry button after an error or a cancel.
/// </summary>
public class MainLoaderController : MonoBehaviour
{
    public float velocidad = 180f;
    bool animando;
    bool detenido;

    public void startAnimation()
    {
        animando = true;
    }

    public void setStateAnimation(bool estado)
    {
        detenido = estado;
    }

    void Update()
    {
        if (animando && !detenido)
        {
            transform.Rotate(0, 0, -velocidad * Time.deltaTime);
        }
    }
}
