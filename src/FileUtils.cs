using System.IO;

public class FileUtils {
	/// <summary>
	/// Writes the bytes to dir/fileName, creating dir if needed; RoleScene reads the logo back
	/// from the same path.
	/// </summary>
	public static void writeImageInDisk(string dir, string fileName, byte[] data)
	{
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(dir + "/" + fileName, data);
	}
}
