/*
 * Keeps typed key-value preferences in four static dictionaries, one per value type, and persists
 * them to a single save slot through Platform.Current. Initialize empties the dictionaries and, if
 * the slot exists, Load reads it, decrypts it when a header marker is present, and feeds each
 * record back through the Set methods. Save serializes every dictionary into memory, encrypts it
 * with a key and IV derived from a fixed password, prefixes a five-byte header and writes the
 * slot. Get methods store their default for a missing key, so reading a key also makes it part of
 * the next save. Until Initialize or DeleteAll runs, the dictionaries are null.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System;
using UnityEngine;

public class MyPlayerPrefs {

    /// <summary>
    /// Password handed to GetKey; key, IV and salt all derive from it, so changing it means
    /// existing encrypted saves no longer decrypt.
    /// </summary>
    private const string KEY_USERNAME = "SAVE_PASSWORD_PLACEHOLDER";

    /// <summary>
    /// Each value type has its own dictionary, so one key can hold an int, a ulong, a float and a
    /// string at the same time.
    /// </summary>
    private static Dictionary<string, int> intDictionary;
    private static Dictionary<string, System.UInt64> ulongDictionary;
    private static Dictionary<string, float> floatDictionary;
    private static Dictionary<string, string> stringDictionary;

    /// <summary>
    /// Only member names are persisted: Save writes ToString() of a member and Load parses that
    /// text case-insensitively, so renaming a member breaks older saves while reordering members
    /// does not.
    /// </summary>
    private enum ValueType : int
    {
        INT = 0,
        FLOAT,
        STRING,
        ULONG,
    }
    /// <summary>
    /// Written as the fifth byte of every encrypted save; Load copies that byte into saveVersion.
    /// </summary>
    public const byte VERSION = 1;
    private static string slotName = "slot1.save";
    /// <summary>
    /// Load resets this to 0 and sets it only from the header of a marked file, so 0 means a plain
    /// or unread save.
    /// </summary>
    public static byte saveVersion = 0;
    
    /// <summary>
    /// Shared cipher; GetKey overwrites its Key and IV before every encrypt or decrypt.
    /// </summary>
    private static SymmetricAlgorithm _algorithm = new RijndaelManaged();

    public static void Initialize()
    {
        LoadDefaults();
        // Without a save file the dictionaries stay empty and every Get returns its default.
        if (!Platform.Current.IsFileExists(slotName))
        {
            Debug.Log("MyPlayerPrefs -> Save not found!");
            return;
        }
        Load();
    }

    static void LoadDefaults()
    {
        intDictionary = new Dictionary<string, int>();
        floatDictionary = new Dictionary<string, float>();
        stringDictionary = new Dictionary<string, string>();
        ulongDictionary = new Dictionary<string, System.UInt64>();
    }


    /// <summary>
    ///     Очистить данные ВСЕ КЛЮЧИ и перезаписать файл сохранения
    /// </summary>
    public static void DeleteAll()
    {
        // Empty dictionaries encrypt to one 16-byte padding block under RijndaelManaged's default
        // PKCS7 padding, so the slot is rewritten as 21 bytes.
        LoadDefaults();
        Save();
    }


    /// <summary>
    ///     Удалить все из всех КЛЮЧИ по ключу!
    /// </summary>
    public static void DeleteKey(string key)
    {
        // Absent entries are skipped, so an unknown key is a no-op; the removal reaches the file
        // only on the next Save.
        if (intDictionary.ContainsKey(key))
        {
            intDictionary.Remove(key);
        }
        if (ulongDictionary.ContainsKey(key))
        {
            ulongDictionary.Remove(key);
        }
        if (floatDictionary.ContainsKey(key))
        {
            floatDictionary.Remove(key);
        }
        if (stringDictionary.ContainsKey(key))
        {
            stringDictionary.Remove(key);
        }
    }

    /// <summary>
    ///     Удалить из выбранных КЛЮЧИ по ключу
    /// </summary>
    public static void DeleteKey(string key, PrefType type)
    {
        // Only the dictionary matching type is touched; a type without a case changes nothing.
        switch (type)
        {
            case PrefType.Int:
                    {
                        if (intDictionary.ContainsKey(key))
                        {
                            intDictionary.Remove(key);
                        }
                        break;
                    }
            case PrefType.Ulong:
                {
                    if (ulongDictionary.ContainsKey(key))
                    {
                        ulongDictionary.Remove(key);
                    }
                    break;
                }
            case PrefType.Float:
                    {
                        if (floatDictionary.ContainsKey(key))
                        {
                            floatDictionary.Remove(key);
                        }
                        break;
                    }
            case PrefType.String:
                    {
                        if (stringDictionary.ContainsKey(key))
                        {
                            stringDictionary.Remove(key);
                        }
                        break;
                    }
            default:
                {
                    break;
                }
        }
    }

    public static void Save()
    {
        MemoryStream stream = new MemoryStream();
        if (stream == null)
        {
            Debug.LogError("MyPlayerPrefs.Save -> Steam is null!");
            return;
        }
        BinaryWriter writer = new BinaryWriter(stream);
        if (writer == null)
        {
            Debug.LogError("MyPlayerPrefs.Save -> Writer is null!");
            stream.Close();
            return;
        }
        // Save(writer) closes the writer and the MemoryStream with it; ToArray still returns the
        // written bytes from a closed MemoryStream.
        Save(writer);
        byte[] bytes = Encrypt(stream.ToArray());
        if (Platform.Current.WriteFile(slotName, bytes))
        {
            if (Debugger.Platform)
            {
                Debug.Log("MyPlayerPrefs.Save -> Success!");
            }
        }
    }

    private static byte[] Encrypt(byte[] data)
    {
        // Rederiving from the same password on each call gives encryption and decryption the same
        // key and IV.
        GetKey(KEY_USERNAME);
        ICryptoTransform encryptor = _algorithm.CreateEncryptor();
        // Example: with the default 128-bit block and PKCS7 padding, a 30-byte payload becomes 32
        // cipher bytes and a 37-byte file.
        byte[] cryptData = encryptor.TransformFinalBlock(data, 0, data.Length);
        // Layout: four marker bytes, the VERSION byte, then ciphertext; Load checks the same four
        // bytes to tell encrypted files from plain ones.
        byte[] result = new byte[cryptData.Length + 5];
        result[0] = 0xFF;
        result[1] = 0x00;
        result[2] = 0xFF;
        result[3] = 0x00;
        result[4] = VERSION;
        Buffer.BlockCopy(cryptData, 0, result, 5, cryptData.Length);
        return result;
    }

    private static byte[] Decrypt(byte[] data)
    {
        GetKey(KEY_USERNAME);
        ICryptoTransform encryptor = _algorithm.CreateDecryptor();
        // Skips the five header bytes Encrypt prepended; wrong key or truncated data makes
        // TransformFinalBlock throw, and Load's catch logs it.
        byte[] cryptData = encryptor.TransformFinalBlock(data, 5, data.Length-5);
        return cryptData;
    }

    private static void Save(BinaryWriter writer)
    {
        // Each record is the key as a length-prefixed string, the ValueType name as a string, then
        // the value: 4 bytes for int and float, 8 for ulong, length-prefixed for string. Example:
        // key "hp" with int 5 takes 1+2, 1+3 and 4 bytes, 11 in all.
        foreach (KeyValuePair<string, int> pair in intDictionary)
        {
            writer.Write(pair.Key);
            writer.Write(ValueType.INT.ToString());
            writer.Write(pair.Value);
        }
        foreach (KeyValuePair<string, float> pair in floatDictionary)
        {
            writer.Write(pair.Key);
            writer.Write(ValueType.FLOAT.ToString());
            writer.Write(pair.Value);
        }
        foreach (KeyValuePair<string, string> pair in stringDictionary)
        {
            writer.Write(pair.Key);
            writer.Write(ValueType.STRING.ToString());
            writer.Write(pair.Value);
        }
        foreach (KeyValuePair<string, System.UInt64> pair in ulongDictionary)
        {
            writer.Write(pair.Key);
            writer.Write(ValueType.ULONG.ToString());
            writer.Write(pair.Value);
        }
        writer.Close();
    }

    private static void GetKey(string password)
    {        
        // Salt is the password's first ASCII bytes, up to eight, zero-filled when shorter, so it
        // is as fixed as the password.
        byte[] salt = new byte[8];
        byte[] passwordBytes = System.Text.Encoding.ASCII.GetBytes(password);
        int length = Math.Min(passwordBytes.Length, salt.Length);
        for (int i = 0; i < length; i++)
        {
            salt[i] = passwordBytes[i];
        }
        Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt);
        // Sizes are in bits; with RijndaelManaged's defaults of 256 and 128 this takes 32 key
        // bytes, then the next 16 bytes of the same derivation stream as IV.
        _algorithm.Key = key.GetBytes(_algorithm.KeySize / 8);
        _algorithm.IV = key.GetBytes(_algorithm.BlockSize / 8);
    }

    public static void Load()
    {
        try
        {
            byte[] bytes;
            if (!Platform.Current.ReadFile(slotName, out bytes))
            {
                Debug.LogWarning("Error while reading save game.");
            }
            bool isEncrypt = false;
            saveVersion = 0;
            // Data must exceed four bytes to carry the marker and version; shorter or unmarked
            // data is parsed unencrypted with saveVersion 0.
            if (bytes.Length > sizeof(int))
            {
                isEncrypt = (bytes[0] == 0xFF) && (bytes[1] == 0x00) && (bytes[2] == 0xFF) && (bytes[3] == 0x00);
                if (isEncrypt)
                {
                    saveVersion = bytes[4];
                }
            }
            if (isEncrypt)
            {
                bytes = Decrypt(bytes);
            }
            MemoryStream stream = new MemoryStream(bytes);
            if (stream == null)
            {
                Debug.LogError("MyPlayerPrefs.Load -> Steam is null!");
                return;
            }
            BinaryReader reader = new BinaryReader(stream);
            if (reader == null)
            {
                Debug.LogError("MyPlayerPrefs.Load -> Reader is null!");
                stream.Close();
                return;
            }
            // Loaded records overwrite same-named keys already present; Initialize empties the
            // dictionaries first, but calling Load directly merges into current contents.
            Load(reader);
        }
        catch (Exception ex)
        {
            // Any read, decrypt or parse failure is logged and skips the success log; records
            // parsed before it stay in the dictionaries.
            Debug.LogException(ex);
            return;
        }

        if (Debugger.Platform)
        {
            Debug.Log("MyPlayerPrefs.Load -> Success!");
            if (intDictionary.Count > 0)
            {
                Debug.Log("Found [INT] keys: " + intDictionary.Count);
            }
            if (floatDictionary.Count > 0)
            {
                Debug.Log("Found [FLOAT] keys: " + floatDictionary.Count);
            }
            if (stringDictionary.Count > 0)
            {
                Debug.Log("Found [STRING] keys: " + stringDictionary.Count);
            }
            if (ulongDictionary.Count > 0)
            {
                Debug.Log("Found [ULONG] keys: " + ulongDictionary.Count);
            }
        }
    }

    private static void Load(BinaryReader reader)
    {
        // PeekChar returns -1 at the end of the stream; a record cut short makes the next Read
        // call throw instead.
        while (reader.PeekChar() != -1)
        {
            string key = reader.ReadString();
            // An unknown type name makes Enum.Parse throw, aborting the rest of the load.
            ValueType type = (ValueType)System.Enum.Parse(typeof(ValueType), reader.ReadString(), true);
            switch (type)
            {
                case ValueType.INT:
                    {
                        SetInt(key, reader.ReadInt32());
                        break;
                    }
                case ValueType.FLOAT:
                    {
                        SetFloat(key, reader.ReadSingle());
                        break;
                    }
                case ValueType.STRING:
                    {
                        SetString(key, reader.ReadString());
                        break;
                    }
                case ValueType.ULONG:
                    {
                        SetULong(key, reader.ReadUInt64());
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        reader.Close();
    }

    /// <summary>
    ///     Сохранить целое
    /// </summary>
    public static void SetInt(string key, int value)
    {
        // The value reaches the file only on the next Save.
        if (intDictionary.ContainsKey(key))
        {
            intDictionary[key] = value;
            return;
        }
        intDictionary.Add(key, value);
    }

    /// <summary>
    /// 
    /// Взять сохраненное значение, в противном случае "defaultValue"
    /// стандартное значение равно 0, даже если не задано!
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0)
    {
        int value = defaultValue;
        // A missing key is inserted with defaultValue, so HasKey reports it afterwards and Save
        // writes it; GetInt("lives", 3) on an empty store returns 3 and leaves lives stored as 3.
        if (intDictionary.ContainsKey(key))
        {
            value = intDictionary[key];
        }
        else
        {
            intDictionary.Add(key, defaultValue);
        }
        return value;
    }

    public static void SetULong(string key, System.UInt64 value)
    {
        if (ulongDictionary.ContainsKey(key))
        {
            ulongDictionary[key] = value;
            return;
        }
        ulongDictionary.Add(key, value);
    }

    /// <summary>
    /// 
    /// Взять сохраненное значение, в противном случае "defaultValue"
    /// стандартное значение равно 0, даже если не задано!
    /// </summary>
    public static System.UInt64 GetULong(string key, System.UInt64 defaultValue = 0)
    {
        System.UInt64 value = defaultValue;
        if (ulongDictionary.ContainsKey(key))
        {
            value = ulongDictionary[key];
        }
        else
        {
            ulongDictionary.Add(key, defaultValue);
        }
        return value;
    }


    /// <summary>
    ///     Сохранить число с плавающей запятой.
    /// </summary>
    public static void SetFloat(string key, float value)
    {
        if (floatDictionary.ContainsKey(key))
        {
            floatDictionary[key] = value;
            return;
        }
        floatDictionary.Add(key, value);
    }

    /// <summary>
    /// 
    /// Взять сохраненное значение, в противном случае "defaultValue"
    /// стандартное значение равно 0, даже если не задано!
    /// </summary>
    public static float GetFloat(string key, float defaultValue = 0.0f)
    {
        float value = defaultValue;
        if (floatDictionary.ContainsKey(key))
        {
            value = floatDictionary[key];
        }
        else
        {
            floatDictionary.Add(key, defaultValue);
        }
        return value;
    }

    /// <summary>
    ///     Сохранить строку.
    /// </summary>
    public static void SetString(string key, string value)
    {
        if (stringDictionary.ContainsKey(key))
        {
            stringDictionary[key] = value;
            return;
        }
        stringDictionary.Add(key, value);
    }

    /// <summary>
    /// 
    /// Взять сохраненное значение, в противном случае "defaultValue"
    /// стандартное значение равно "", даже если не задано!
    /// </summary>
    public static string GetString(string key, string defaultValue = "")
    {
        string value = defaultValue;
        if (stringDictionary.ContainsKey(key))
        {
            value = stringDictionary[key];
        }
        else
        {
            stringDictionary.Add(key, defaultValue);
        }
        return value;
    }

    /// <summary>
    /// 
    /// Проверьте сохраненное значение, проверьте выбранный тип значения
    /// </summary>
    public static bool HasKey(string key, PrefType type)
    {
        // A type with no case returns false.
        bool hasKey = false;
        switch (type)
        {
            case PrefType.Int:
                {
                    hasKey = intDictionary.ContainsKey(key);
                    break;
                }
            case PrefType.Ulong:
                {
                    hasKey = ulongDictionary.ContainsKey(key);
                    break;
                }
            case PrefType.Float:
                {
                    hasKey = floatDictionary.ContainsKey(key);
                    break;
                }
            case PrefType.String:
                {
                    hasKey = stringDictionary.ContainsKey(key);
                    break;
                }
            default:
                {
                    break;
                }
        }
        return hasKey;
    }
    
    /// <summary>
    /// 
    /// Проверьте сохраненное значение, но все типы значений!
    /// </summary>
    public static bool HasKey(string key)
    {
        // Includes keys created only by a Get call's default.
        bool hasKey = intDictionary.ContainsKey(key) || ulongDictionary.ContainsKey(key) || floatDictionary.ContainsKey(key) || stringDictionary.ContainsKey(key);
        return hasKey;
    }

}
