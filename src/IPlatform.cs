using System;

/// <summary>
/// What the game asks of its platform: start it, and keep its files.
/// </summary>
public interface IPlatform {
  void Initialize (Action<bool> initComplete = null);
  bool IsFileExists (string filePath);
  bool ReadFile (string filePath, out byte[] data);
  bool WriteFile (string filePath, byte[] data);
}
