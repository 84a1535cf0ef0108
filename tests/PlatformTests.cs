/*
 * The first tests cover platform startup and the cloud-file calls. SaveSlotTests covers
 * MyPlayerPrefs, whose slot is kept as the cloud file slot1.save and is read and written through
 * SteamPlatform. Each test calls Game.Start, which gives a new run and an empty cloud folder.
 * MyPlayerPrefs.Initialize reloads the prefs from the slot, so a value that comes back after it
 * must have reached the file.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class PlatformTests {
  [Fact]
  public void InitializeMakesOneSteamPlatformThatFindsEveryLeaderboardFramesApart() {
    SteamPlatform platform = Game.Start();
    // A second Initialize does nothing new: there is still a single SteamPlatform, and it is still
    // Current.
    Platform.Initialize();

    Assert.Equal(PlatformStatus.Initalized, platform.Status);
    Assert.Single(UnityEngine.Object.FindObjectsOfType<SteamPlatform>());
    Assert.True(Platform.IsExist());
    Assert.Same(platform, Platform.Current);
    // The boards are found somewhere between frame one and frame four.
    Game.Frames(1);
    Assert.False(platform.LeaderboardsFound);
    Game.Frames(3);
    Assert.True(platform.LeaderboardsFound);
    bool? started = null;
    // Once the platform has started, Initialize on the instance reports success through its
    // callback right away, before any frame.
    platform.Initialize(ok => started = ok);
    Assert.True(started);
  }

  [Fact]
  public void CloudFilesAreWrittenReadMovedCopiedAndDeleted() {
    SteamPlatform platform = Game.Start();
    byte[] data;

    Assert.True(platform.WriteFile("a.txt", new byte[] { 1, 2, 3 }));
    // Step by step: a copy of a.txt becomes b.txt, b.txt is renamed to c.txt, and a.txt is
    // deleted. Only c.txt is left, holding the original bytes.
    platform.CopyFile("a.txt", "b.txt");
    platform.MoveFile("b.txt", "c.txt");
    platform.DeleteFile("a.txt");

    Assert.False(platform.IsFileExists("a.txt"));
    Assert.False(platform.IsFileExists("b.txt"));
    Assert.False(platform.ReadFile("a.txt", out data));
    Assert.True(platform.ReadFile("c.txt", out data));
    Assert.Equal(new byte[] { 1, 2, 3 }, data);
  }
}

public class SaveSlotTests {
  [Fact]
  public void ValuesOfEveryTypeComeBackFromTheEncryptedSlot() {
    SteamPlatform platform = Game.Start();
    // A key that is not present returns the default passed in.
    Assert.Equal(7, MyPlayerPrefs.GetInt("level", 7));
    MyPlayerPrefs.SetInt("level", 3);
    MyPlayerPrefs.SetFloat("volume", 0.5f);
    MyPlayerPrefs.SetString("name", "Ann");
    MyPlayerPrefs.SetULong("coins", ulong.MaxValue);
    MyPlayerPrefs.Save();

    byte[] file;
    platform.ReadFile("slot1.save", out file);
    // The saved slot starts with four marker bytes and then the version byte. The key name does
    // not appear in it as plain ASCII text.
    Assert.Equal(new byte[] { 0xFF, 0x00, 0xFF, 0x00, MyPlayerPrefs.VERSION }, file.Take(5));
    Assert.DoesNotContain("level", Encoding.ASCII.GetString(file));
    // Reloading from the file proves each typed value makes it through a save and a load.
    MyPlayerPrefs.Initialize();
    Assert.Equal(3, MyPlayerPrefs.GetInt("level"));
    Assert.Equal(0.5f, MyPlayerPrefs.GetFloat("volume"));
    Assert.Equal("Ann", MyPlayerPrefs.GetString("name"));
    Assert.Equal(ulong.MaxValue, MyPlayerPrefs.GetULong("coins"));
    Assert.Equal(MyPlayerPrefs.VERSION, MyPlayerPrefs.saveVersion);
  }

  [Fact]
  public void KeysAreDeletedByTypeOrAll() {
    Game.Start();
    MyPlayerPrefs.SetInt("a", 1);
    MyPlayerPrefs.SetString("a", "x");
    MyPlayerPrefs.SetFloat("b", 1f);

    // Keys are held per type, so int "a" and string "a" are separate. DeleteKey with a type
    // removes only that one. Without a type, it removes the name for every type, and HasKey
    // without a type is false after that.
    MyPlayerPrefs.DeleteKey("a", PrefType.Int);
    Assert.False(MyPlayerPrefs.HasKey("a", PrefType.Int));
    Assert.True(MyPlayerPrefs.HasKey("a", PrefType.String));
    MyPlayerPrefs.DeleteKey("a");
    Assert.False(MyPlayerPrefs.HasKey("a"));
    MyPlayerPrefs.DeleteAll();
    MyPlayerPrefs.Initialize();
    Assert.False(MyPlayerPrefs.HasKey("b"));
  }

  [Fact]
  public void APlainSlotLoadsAndDamageKeepsTheEntriesReadBeforeIt() {
    SteamPlatform platform = Game.Start();
    // A file without the marker header loads as version 0, read as plain records: a
    // length-prefixed name, a type string, then the value. The second record has a type the loader
    // does not know and no value. Loading stops there, but "level", which was read before it, is
    // kept.
    var stream = new MemoryStream();
    var writer = new BinaryWriter(stream);
    writer.Write("level");
    writer.Write("INT");
    writer.Write(4);
    writer.Write("name");
    writer.Write("NO_SUCH_TYPE");
    platform.WriteFile("slot1.save", stream.ToArray());

    MyPlayerPrefs.Initialize();
    Assert.Equal(0, MyPlayerPrefs.saveVersion);
    Assert.Equal(4, MyPlayerPrefs.GetInt("level"));
    Assert.False(MyPlayerPrefs.HasKey("name"));
  }

  [Fact]
  public void TheSlotIsSavedOnQuit() {
    // Both runs share one cloud folder. The second Game.Start quits the first run, and "launches"
    // was never saved explicitly, so seeing it again proves the slot is saved on quit.
    string cloud = Directory.CreateTempSubdirectory("cloud").FullName;
    Game.Start(cloud);
    MyPlayerPrefs.SetInt("launches", 2);
    Game.Start(cloud);
    Assert.Equal(2, MyPlayerPrefs.GetInt("launches"));
  }
}
