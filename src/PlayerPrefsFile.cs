/*
 * Keeps game progress in an encrypted file. PlayerPrefsFile holds string and int values in two
 * separate dictionaries. SaveCipher turns the saved XML into base64 Rijndael-CBC text and back
 * again. The first static call reads and decrypts progress.dat under the persistent data path.
 * After that, Get and Set work only in memory. Save writes both dictionaries to XML, encrypts it
 * and overwrites the file. The two maps are separate, so one name can hold both a string and an
 * int.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.IO;

public class SaveCipher
{
    private static string PasswordHash = "YOUR_PASSWORD";
    private static string SaltKey = "YOUR_SALT";
    /// <summary>
    /// This must encode to 16 ASCII bytes, the IV length for RijndaelManaged's default 128-bit
    /// block.
    /// </summary>
    private static string IVKey = "YOUR_IV_16_CHARS";

    public static string Encrypt(string plainText)
    {
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        // Derives a 32-byte key from the password and salt; Decrypt derives the same bytes, so
        // both sides match.
        byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);

        // Zero padding fills the last block with 0 bytes, which Decrypt strips after reading with
        // no padding.
        var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
        var encryptor = symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(IVKey));

        byte[] cipherTextBytes;

        using (var memoryStream = new MemoryStream())
        {
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                cryptoStream.FlushFinalBlock();
                // Read after FlushFinalBlock so the padded final block is included.
                cipherTextBytes = memoryStream.ToArray();
                cryptoStream.Close();
            }
            memoryStream.Close();
        }
        return Convert.ToBase64String(cipherTextBytes);
    }

    public static string Decrypt(string encryptedText)
    {
        byte[] cipherTextBytes = Convert.FromBase64String(encryptedText);
        byte[] keyBytes = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey)).GetBytes(32);

        var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };

        var decryptor = symmetricKey.CreateDecryptor(keyBytes, Encoding.ASCII.GetBytes(IVKey));
        var memoryStream = new MemoryStream(cipherTextBytes);
        var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
        byte[] plainTextBytes = new byte[cipherTextBytes.Length];

        int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
        memoryStream.Close();
        cryptoStream.Close();
        // Trailing NUL characters are trimmed, so any saved text that ended in them loses them
        // too.
        return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
    }
}

/// <summary>
/// Static string and int store kept in memory and written as encrypted XML; the file is loaded
/// once, on the first access through Instance.
/// </summary>
public class PlayerPrefsFile
{
    private static PlayerPrefsFile inst;
    private static PlayerPrefsFile Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new PlayerPrefsFile();
                inst.Init();
            }
            return inst;
        }
    }

    private Dictionary<string, string> valuesString;
    private Dictionary<string, int> valuesInt;

    private static string SaveProgressPath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "progress.dat");
        }
    }

    public PlayerPrefsFile()
    {
        valuesString = new Dictionary<string, string>();
        valuesInt = new Dictionary<string, int>();
        Debug.Log(SaveProgressPath);
    }

    private void Init()
    {
        // If the file is missing, both maps stay empty and every Get returns its default.
        if (File.Exists(SaveProgressPath))
        {
            // Decryption runs outside the try, so only XML load and parse errors are caught and
            // logged.
            string data = SaveCipher.Decrypt(File.ReadAllText(SaveProgressPath));

            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(data);
                // Only the string and int children of root are read. If a failure happens partway,
                // entries already added stay loaded.
                foreach (XmlNode maps in doc["root"].ChildNodes)
                {
                    if (maps.Name == "string")
                    {
                        LoadStrings(maps);
                    }
                    if (maps.Name == "int")
                    {
                        LoadInts(maps);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Wrong xml: " + SaveProgressPath);
                Debug.LogWarning("Error text: " + ex.Message);
            }
        }
    }

    private void LoadStrings(XmlNode mapNode)
    {
        foreach (XmlNode pref in mapNode.ChildNodes)
        {
            // Each element name is a key, so a repeated name makes Add throw and ends loading.
            valuesString.Add(pref.Name, pref.InnerText);
        }
    }

    private void LoadInts(XmlNode mapNode)
    {
        foreach (XmlNode pref in mapNode.ChildNodes)
        {
            // A value that is not an integer makes int.Parse throw, which also ends loading.
            valuesInt.Add(pref.Name, int.Parse(pref.InnerText));
        }
    }

    public static void Save()
    {
        XmlDocument doc = new XmlDocument();
        // Rebuilds the whole file from memory each time, as root holding a string and an int
        // element. Keys become element names, so a key that is not a valid XML name makes
        // CreateNode throw.
        doc.LoadXml("<root>" + "</root>");
        XmlElement elState = doc.CreateElement("string");

        foreach (var item in Instance.valuesString)
        {
            XmlNode tmpNode = doc.CreateNode(XmlNodeType.Element, item.Key, string.Empty);
            tmpNode.InnerText = item.Value;
            elState.AppendChild(tmpNode);
        }
        doc.ChildNodes[0].AppendChild(elState);

        XmlElement elState2 = doc.CreateElement("int");

        foreach (var item in Instance.valuesInt)
        {
            XmlNode tmpNode = doc.CreateNode(XmlNodeType.Element, item.Key, string.Empty);
            tmpNode.InnerText = item.Value.ToString();
            elState2.AppendChild(tmpNode);
        }
        doc.ChildNodes[0].AppendChild(elState2);

        // Base64 text is plain ASCII, so the chosen encoding leaves the written bytes unchanged.
        File.WriteAllText(SaveProgressPath, SaveCipher.Encrypt(doc.InnerXml), Encoding.Default);
    }

    /// <summary>
    /// Clears every value except gold and noad, which come back as 2 and 0 if they were unset;
    /// nothing reaches disk until Save.
    /// </summary>
    public static void DeleteAll()
    {
        int gold = GetInt("gold", 2);
        int noad = GetInt("noad", 0);
        Instance.valuesString.Clear();
        Instance.valuesInt.Clear();
        SetInt("gold", gold);
        SetInt("noad", noad);
    }

    public static void RemoveInt(string name)
    {
        Instance.valuesInt.Remove(name);
    }

    public static void RemoveString(string name)
    {
        Instance.valuesString.Remove(name);
    }
    public static string GetString(string name, string defValue)
    {
        // A missing key is stored with its default, so a later Save writes it out.
        if (!Instance.valuesString.ContainsKey(name))
        {
            Instance.valuesString.Add(name, defValue);
        }
        return Instance.valuesString[name];
    }

    public static int GetInt(string name, int defValue)
    {
        // As with strings, reading a missing int stores the default.
        if (!Instance.valuesInt.ContainsKey(name))
        {
            Instance.valuesInt.Add(name, defValue);
        }
        return Instance.valuesInt[name];
    }

    public static void SetString(string name, string val)
    {
        if (!Instance.valuesString.ContainsKey(name))
        {
            Instance.valuesString.Add(name, val);
        }
        else
        {
            Instance.valuesString[name] = val;
        }
    }

    public static void SetInt(string name, int val)
    {
        if (!Instance.valuesInt.ContainsKey(name))
        {
            Instance.valuesInt.Add(name, val);
        }
        else
        {
            Instance.valuesInt[name] = val;
        }
    }
}
