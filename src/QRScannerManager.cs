/*
 * Runs a QR scanning screen: a toggle button starts or stops the camera scanner, and a scanned
 * code carrying the expected markers is sent to the server through Services. The reply arrives
 * through the DelegateManager.onReceiveDataFromServer event as a zip path and a directory name.
 * The zip is unpacked under persistentDataPath/TempData, an asset bundle of the same name is
 * placed in front of the main camera, and a text file of that name is spoken through
 * SceneController. fullZipToPath carries state from unpacking to loading, and loadBundle from
 * loading to stopping; TempData is cleared at startup and on exit.
 */
using System;
using System.IO;
using System.Collections;
using BarcodeScanner;
using BarcodeScanner.Scanner;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.UI;
using CaldaRen;

public class QRScannerManager : MonoBehaviour
{
    private SceneController sceneController;

    //User Interface
    public IScanner BarcodeScanner;
    private RawImage QRScanner;
    private Text lbl_scann_qr;

    //User Interface Action
    private Button btn_scann_qr;
    private Button btn_back_ajuste_us;

    //Class var
    private bool stateScann;
    private float aspectRatio;
    private string loadBundle;

    private Services services = new Services();
    private string fullZipToPath = string.Empty;



    void Start()
    {
        stateScann = false;

        btn_scann_qr = Utilities.findOnScene("btn_scann_qr").GetComponent<Button>();
        btn_scann_qr.onClick.AddListener(() =>
        {
            toogleScann();
        });

        btn_back_ajuste_us = Utilities.findOnScene("btn_back_ajuste_us").GetComponent<Button>();
        btn_back_ajuste_us.onClick.AddListener(() =>
        {
            Exit();
        });
        
        QRScanner = Utilities.findOnScene("QRScanner").GetComponent<RawImage>();
        lbl_scann_qr = Utilities.findOnScene("lbl_scann_qr").GetComponent<Text>();

        sceneController = GetComponent<SceneController>();

        // Builds the scanner and starts its camera; Update skips the scanner while it is null.
        StartCoroutine("settingScanner");

        // Subscribed here and removed in OnDestroy so the handler is not called after this object
        // is gone.
        DelegateManager.onReceiveDataFromServer += onDataFromServer;

        // Removes files unpacked in an earlier session; when the folder is absent, the failure is
        // only logged.
        try { Directory.Delete(Application.persistentDataPath + "/TempData", true); }
        catch { Debug.Log("No hay datos QR de la sesion anterior"); }
    }

    void OnDestroy()
    {
        DelegateManager.onReceiveDataFromServer -= onDataFromServer;
    }


    void Update()
    {
        if (BarcodeScanner != null)
        {
            BarcodeScanner.Update();
        }
    }



    //--->>> User Interface Action
    private void toogleScann()
    {
        if (stateScann == true)
        {
            StopScann();
        }
        else
        {
            StartScann();
        }
    }
    //<<<--- 


    //--->>> Scanner
    private void StartScann()
    {
        stateScann = true;
        lbl_scann_qr.text = "Cancelar Scann";

        try
        {
            Debug.LogError("trying scann");
            // The callback stops the scanner after the first decoded code, so each scan yields at
            // most one result, while stateScann stays true until the button is pressed again.
            BarcodeScanner.Scan((barCodeType, barCodeValue) =>
            {
                BarcodeScanner.Stop();
                scannProcessing(barCodeValue);
            });
        }
        catch { Debug.LogError("error al intentar scannear"); }
    }

    private void StopScann()
    {
        stateScann = false;
        lbl_scann_qr.text = "Scann QR";
        BarcodeScanner.Stop();

        sceneController.textToSpeech(string.Empty);
        // Removes the object placed by loadObject, found by its instance name.
        Destroy(Utilities.findOnScene(loadBundle));
    }


    private IEnumerator settingScanner()
    {
        Debug.Log("setting scanner...");
        BarcodeScanner = new Scanner();
        QRScanner.texture = BarcodeScanner.Camera.Texture;
        BarcodeScanner.Camera.Play();

        BarcodeScanner.OnReady += (sender, arg) =>
        {
            QRScanner.transform.localEulerAngles = BarcodeScanner.Camera.GetEulerAngles();
            // Example: a 640x480 camera gives aspectRatio 0.75 and a scale of 1.5, 1, 1.5; the Y
            // term always works out to 1.
            aspectRatio = (float)BarcodeScanner.Camera.Height / (float)BarcodeScanner.Camera.Width;
            QRScanner.transform.localScale = new Vector3(aspectRatio * 2, aspectRatio + (1 - aspectRatio), aspectRatio * 2);
        };
        yield return null;
    }
    //<<<--- 




    //--->>> Handler 
    private void scannProcessing(string _scannResult)
    {
        lbl_scann_qr.text = "Procesando";
        btn_scann_qr.interactable = false;
        bool isCaldarenCode = false;


        // Only codes containing both "QRCaldaren" and "_android" are sent to the server; any other
        // code re-enables the button.
        isCaldarenCode = _scannResult.Contains("QRCaldaren") && _scannResult.Contains("_android");

        if (isCaldarenCode == true)
        {
            StartCoroutine(services.getDataFromServer(_scannResult));//conexion con Api
        }
        else
        {
            lbl_scann_qr.text = "Cancelar";
            btn_scann_qr.interactable = true;
        }
    }


    //raspa los datos en zip de lo eventos cargados en capa.
    private void decompressZipFromServer(string FilePath, string directory)
    {
        // fsInput stays null if the file cannot be opened, and everything after is then skipped.
        FileStream fsInput = null;

        try { fsInput = new FileStream(FilePath, FileMode.Open); }
        catch { Debug.Log("Error al abrir .zip en: " + FilePath); }
        

        if (fsInput != null)
        {
            try
            {
                ZipFile zf = new ZipFile(fsInput);

                if (zf.TestArchive(true) == false)
                {
                    Debug.Log("Archivo zip llegó corrupto");

                    // IsStreamOwner false keeps the zip's Close from closing fsInput, which is
                    // closed explicitly right after.
                    zf.IsStreamOwner = false;
                    zf.Close();
                    fsInput.Close();
                }
                else
                {
                    fullZipToPath = Application.persistentDataPath + "/TempData/" + directory;
                    Directory.CreateDirectory(fullZipToPath);

                    foreach (ZipEntry zipEntry in zf)
                    {
                        if (!zipEntry.IsFile)
                            continue;

                        String entryFileName = zipEntry.Name;
                        if (entryFileName.Contains("DS_Store"))
                            continue;

                        byte[] buffer = new byte[4096];
                        Stream zipStream = zf.GetInputStream(zipEntry);

                        // Entries are flattened with Path.GetFileName, so folders inside the
                        // archive are dropped and files sharing a name overwrite each other.
                        string fullZipToReal = fullZipToPath + "/" + Path.GetFileName(entryFileName);

                        using (FileStream unzippedFileStream = File.Create(fullZipToReal))
                        {
                            ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(zipStream, unzippedFileStream, buffer);
                        }
                    }

                    zf.IsStreamOwner = false;
                    zf.Close();
                    fsInput.Close();
                }
            }
            catch
            {

                Debug.Log("Zip file error!");
                fsInput.Close();
            }
        }
    }
    
    private IEnumerator loadObject(string pathToSearch)
    {
        // Loads the bundle stored as <directory>.obj in the unpacked folder.
        var myBundle = AssetBundle.LoadFromFileAsync(pathToSearch+".obj");
        yield return myBundle;

        var prefabOriginal = myBundle.assetBundle.LoadAllAssetsAsync<GameObject>();
        yield return prefabOriginal;

        // Places the first loaded GameObject 3 units along world Z from the main camera position,
        // using this object's rotation.
        var prefab = Instantiate(prefabOriginal.asset, Utilities.findOnScene("cm_camara_principal").transform.position + new Vector3(0,0,3) , transform.rotation) as GameObject;
        yield return prefab;

        // Unity names the instance after the prefab with "(Clone)" appended, and that name is what
        // StopScann later searches for.
        loadBundle = prefab.name;

        Utilities.findOnScene(loadBundle).AddComponent<lookat>();

        if (Utilities.findOnScene(loadBundle) != null) { Debug.Log("objeto creado exitosamente"); }
        else {  Debug.Log("error al instanciar"); }

        // Unload(false) frees the bundle while keeping the instantiated object.
        myBundle.assetBundle.Unload(false);
    }

    private void onDataFromServer(string path, string directory)
    {
        // An empty path or directory from the server is treated as an invalid code.
        if (!path.Equals(string.Empty) && !directory.Equals(string.Empty))
        {
            decompressZipFromServer(path, directory);

            // Files are looked up as TempData/<directory>/<directory>.obj and .txt, so the archive
            // must hold files named after the directory.
            string PathToSearchObject = fullZipToPath + "/" + directory;

            if (File.Exists(PathToSearchObject + ".obj"))
            {
                StartCoroutine(loadObject(PathToSearchObject));
            }

            if (File.Exists(PathToSearchObject + ".txt"))
            {
                // The text file is decoded as UTF-16 little-endian (Encoding.Unicode) before being
                // spoken.
                sceneController.textToSpeech(System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(PathToSearchObject + ".txt")));
                Debug.LogError(System.Text.Encoding.Unicode.GetString(File.ReadAllBytes(PathToSearchObject + ".txt")));
            }

            lbl_scann_qr.text = "Cancelar";
            btn_scann_qr.interactable = true;
        }
        else
        {
            Debug.LogError("Código QR invalido");
            sceneController.textToSpeech("Código QR invalido");
            lbl_scann_qr.text = "Cancelar";
            btn_scann_qr.interactable = true;
        }
    }
    //<<<--- 

    public void Exit()
    {
        btn_scann_qr.onClick.RemoveAllListeners();
        btn_back_ajuste_us.onClick.RemoveAllListeners();

        sceneController.textToSpeech(string.Empty);

        // Restores normal time flow before leaving the Unity scene.
        Time.timeScale = 1;

        try { Directory.Delete(Application.persistentDataPath + "/TempData", true); }
        catch { Debug.LogError("error al borrar la cache de TempData"); }

        // Hands control back to the host Android activity through a static Java method, passing
        // Unity's current activity.
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass playerActivityClass = new AndroidJavaClass("com.lantedex.unity.UnityPlayerActivity");
        playerActivityClass.CallStatic("ReturnToMainActivity", currentActivity);

    }
}
