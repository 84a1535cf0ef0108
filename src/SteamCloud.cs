/*
 * Wraps the user's Steam Cloud storage behind calls that take a file path. MoveFile and CopyFile
 * are built from ReadFile and WriteFile, and MoveFile deletes the source only once both succeed.
 */
using Steamworks;

/// <summary>
/// The user's files in Steam Cloud.
/// </summary>
public class SteamCloud {
  public bool IsFileExists (string filePath) {
    return SteamRemoteStorage.FileExists( filePath );
  }
  public bool ReadFile (string filePath, out byte[] data) {
    // The buffer is sized before the existence check, so a missing file gives an empty array and
    // false.
    data = new byte[SteamRemoteStorage.GetFileSize( filePath )];
    return SteamRemoteStorage.FileExists( filePath ) && SteamRemoteStorage.FileRead( filePath, data, data.Length ) == data.Length;
  }
  public bool WriteFile (string filePath, byte[] data) {
    return SteamRemoteStorage.FileWrite( filePath, data, data.Length );
  }
  public void DeleteFile (string filePath) {
    SteamRemoteStorage.FileDelete( filePath );
  }
  public void MoveFile (string srcFilePath, string dstFilePath) {
    byte[] data;
    if( ReadFile( srcFilePath, out data ) && WriteFile( dstFilePath, data ) ) {
      DeleteFile( srcFilePath );
    }
  }
  public void CopyFile (string srcFilePath, string dstFilePath) {
    byte[] data;
    if( ReadFile( srcFilePath, out data ) ) {
      WriteFile( dstFilePath, data );
    }
  }
}
