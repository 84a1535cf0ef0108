/// <summary>
/// The value tables of MyPlayerPrefs.
/// </summary>
public enum PrefType {
  Int,
  Ulong,
  Float,
  String
}
