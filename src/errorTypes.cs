/// <summary>
/// Text of the connection error codes raised through ErrorManager; callers add the hint after it.
/// </summary>
public class errorTypes {
	public static string getError(int errorCode)
	{
		switch (errorCode) {
			case 1:
				return "Sin conexión a internet";
			case 2:
				return "No se pudo obtener tu ubicación";
			case 3:
				return "El servidor tardó demasiado en responder";
			case 4:
				return "No se recibieron datos del servidor";
			case 5:
				return "El servidor no envió respuesta";
			case 6:
				return "No se pudo descargar la escena";
			case 7:
				return "Tiempo de espera agotado";
			default:
				return "Error desconocido";
		}
	}
}
