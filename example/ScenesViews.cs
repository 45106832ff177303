// The start: the QR, 360 and AR scenes with what their components look up, and the QR image the camera shows.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Ties each scene name to the method that builds that scene's objects, so a scene is filled by
    /// name rather than by direct call.
    /// </summary>
    static partial void RegisterViews()
    {
        EngineHost.RegisterScene("QRScene", QRScene);
        EngineHost.RegisterScene("VrScene", VrScene);
        EngineHost.RegisterScene("ArScene", ArScene);
    }

    /// <summary>Writes a PNG holding a QR code of the text under persistentDataPath and makes it the camera's image.</summary>
    public static string QrImage(string text)
    {
        // The writer is asked for 240 by 240, but the code below uses the matrix's own Width and
        // Height, so the PNG always matches the matrix it got.
        ZXing.Common.BitMatrix matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 240, 240);
        byte[] grey = new byte[matrix.Width * matrix.Height];
        for (int y = 0; y < matrix.Height; y++)
            for (int x = 0; x < matrix.Width; x++) grey[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
        // The same text always gives the same file name, and the uint cast keeps a negative hash
        // from putting a minus sign in it.
        string path = Path.Combine(Application.persistentDataPath, "qr_" + (uint)text.GetHashCode() + ".png");
        // The using block closes the stream once the PNG is written, so the file is complete
        // before the camera is pointed at it.
        using (FileStream file = File.Create(path))
            new StbImageWriteSharp.ImageWriter().WritePng(grey, matrix.Width, matrix.Height, StbImageWriteSharp.ColorComponents.Grey, file);
        WebCamTexture.SourceImagePath = path;
        return path;
    }

    static void QRScene()
    {
        // The QR image is written before any object is built, so the camera's image path is
        // already set when the scanner components are added.
        QrImage("QRCaldaren_zapato_android");
        GameObject sc = Build.Obj("SceneController");
        sc.AddComponent<SceneController>();
        sc.AddComponent<QRScannerManager>();
        Build.Obj("cm_camara_principal").AddComponent<Camera>();
        Build.Obj("coo_usuario");
        GameObject canvas = Build.Ui("Canvas");
        Build.Ui("QRScanner", canvas).AddComponent<RawImage>();
        // The label is parented to the button's GameObject, so the text sits inside the button.
        Build.Text("lbl_scann_qr", Build.Button("btn_scann_qr", canvas).gameObject, "Scann QR");
        Build.Button("btn_back_ajuste_us", canvas, "Volver");
    }

    static void VrScene()
    {
        GameObject user = Build.Obj("t_us");
        Build.Obj("cm_camara_principal", user).AddComponent<Camera>();
        GameObject dome = Build.Obj("domo_view");
        dome.AddComponent<MeshRenderer>();
        GameObject canvas = Build.Ui("Canvas");
        GameObject load = Build.Ui("ui_load", canvas);
        Build.Text("lbl_load", load, "Cargando...");
        GameObject explorer = Build.Ui("ui_vr_explorer", canvas, false);
        GameObject info = Build.Ui("ui_info", canvas, false);
        GameObject compass = Build.Ui("pn_compass", explorer);
        // VrManager gets its panels and buttons through fields set right after it is added, not by
        // looking up names.
        VrManager vr = Build.Obj("SceneController").AddComponent<VrManager>();
        vr.t_us = user.transform;
        vr.domo_view = dome;
        vr.ui_load = load;
        vr.ui_vr_explorer = explorer;
        vr.ui_info = info;
        vr.pn_compass = compass;
        vr.compassIcon = Build.Ui("compassIcon", compass);
        // Build.Text returns a component, and this field takes the GameObject that holds it.
        vr.lbl_north = Build.Text("lbl_north", compass, "N").gameObject;
        vr.ico_360 = Build.Ui("ico_360", explorer);
        Build.Text("lbl_360", vr.ico_360, "360°");
        vr.bg_vr = Build.Ui("bg_vr", explorer);
        vr.logo_vr_gyro = Build.Ui("logo_vr_gyro", explorer);
        vr.logo_vr_no_gyro = Build.Ui("logo_vr_no_gyro", explorer);
        vr.lbl_desc_vr = Build.Text("lbl_desc_vr", explorer);
        vr.btn_vr_back = Build.Button("btn_vr_back", explorer, "Volver");
        vr.btn_info = Build.Button("btn_info", explorer, "Info");
        vr.btn_info_back = Build.Button("btn_info_back", info, "Cerrar");
        Build.Text("lbl_info", info, "Vista 360");
    }

    static void ArScene()
    {
        GameObject sc = Build.Obj("SceneController");
        sc.AddComponent<SceneController>();
        sc.AddComponent<ObtenerCoordenadaAr>();
        Build.Obj("coo_usuario");
        GameObject cam = Build.Obj("cm_camara_principal");
        // The MainCamera tag is what Camera.main uses to find this camera.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        GameObject bg = Build.Obj("bg_camara", cam);
        bg.AddComponent<MeshRenderer>();
        // The MeshRenderer must be added before this line, or GetComponent finds nothing to take
        // the material from.
        bg.AddComponent<texturaParaAr>().WebMat = bg.GetComponent<MeshRenderer>().material;
        // The billboard is placed 10 units along z from the origin.
        Build.Obj("valla").AddComponent<VallaPublicitaria>().transform.position = new Vector3(0, 0, 10);
        GameObject canvas = Build.Ui("Canvas");
        // The canvas must exist first, because the back button is made under it and handed
        // straight to the camera's controller.
        cam.AddComponent<VrCameraController>().btn_back = Build.Button("btn_back", canvas, "Volver");
        GameObject panel = Build.Ui("panel_emergente_tock", canvas);
        Build.Text("lbl_mensage_tock", panel);
        Build.Button("btn_aceptar", panel, "Reintentar");
        Build.Button("btn_cancelar", panel, "Cancelar");
        // A second pair of buttons with the same labels is told apart only by the "_ser" suffix in
        // its names.
        Build.Button("btn_aceptar_ser", panel, "Reintentar");
        Build.Button("btn_cancelar_ser", panel, "Cancelar");
    }
}
