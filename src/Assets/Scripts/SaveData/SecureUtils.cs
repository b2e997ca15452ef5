/*
 * Wraps Json.NET serialization with string encryption under one fixed passphrase, so parameter
 * dictionaries can be sent to cloud code and encrypted replies read back. The encrypt paths
 * serialize first and then encrypt. The decrypt paths call TryDecryptS and only deserialize on
 * success. Each call builds its own ISec.
 */
using System.Collections.Generic;
using Evmevan.Security;
using UnityEngine;
using Newtonsoft.Json;

public static class SecureUtils
{
    /// <summary>
    /// The cipher password must be the same with what have set in cloud code!!
    /// </summary>
    private const string CIPHER_PASS = "<CIPHER_PASSWORD>"; 
    public static string EncryptDictionary(Dictionary<string, object> valueParams)
    {
        ISec _isec = new ISec(CIPHER_PASS);
        string encryptedString = _isec.EncryptS(JsonConvert.SerializeObject(valueParams));
        return encryptedString; // Serializing the dictionary and encrypt it
    }

    public static Dictionary<string, object> EncryptCloudCodeParams(Dictionary<string, object> valueParams)
    {
        Dictionary<string, object> encryptedParam = new Dictionary<string, object>();
        // Cloud code gets a single "values" key holding the whole encrypted JSON of the original
        // parameters, so {a: 1} becomes {values: cipher text of {"a":1}}.
        encryptedParam.Add("values", EncryptDictionary(valueParams));
        return encryptedParam;
    }

    public static List<JsonObject> DecryptParseObjectList(string encryptedString)
    {
        List<Dictionary<string, object>> dictList = DecryptAndDeserialize<List<Dictionary<string, object>>>(encryptedString);
        List<JsonObject> jsonObjectList = new List<JsonObject>();
        for (int i = 0; i < dictList.Count; i++)
        {
            // Each decrypted dictionary is wrapped in a JsonObject, and the list order is kept.
            jsonObjectList.Add(new JsonObject(dictList[i]));
        }

        return jsonObjectList;
    }

    /// <summary>
    /// Similar to DecrytDictionary, Parse Cloud Code has issue return Dictionary object so the logic is wrapped up in a function instead!
    /// </summary>
    public static List<Dictionary<string, object>> DecryptDictionaryList(string encryptedString)
    {
        return DecryptAndDeserialize<List<Dictionary<string, object>>>(encryptedString);
    }

    public static Dictionary<string, object> DecryptDictionary(string encryptedString)
    {
        return DecryptAndDeserialize<Dictionary<string, object>>(encryptedString);
    }

    public static T DecryptAndDeserialize<T>(string encryptedSerializedString)
    {
        ISec _isec = new ISec(CIPHER_PASS);
        string decryptedString;
        // Deserialization runs only when decryption succeeds. Otherwise the method returns
        // default(T), which is null for the dictionary and list types the other helpers ask for.
        if (_isec.TryDecryptS(encryptedSerializedString, out decryptedString))
        {
            T data = JsonConvert.DeserializeObject<T>(decryptedString);
            return data;
        }

        return default(T);
    }

    public static string Decrypt(string encrytedString)
    {
        ISec _isec = new ISec(CIPHER_PASS);
        string decrypted;
        if (_isec.TryDecryptS(encrytedString, out decrypted))
        {
            return decrypted;
        }

        // A failed decryption gives an empty string rather than null, so callers cannot tell it
        // apart from a decrypted empty value.
        return string.Empty;
    }
}
