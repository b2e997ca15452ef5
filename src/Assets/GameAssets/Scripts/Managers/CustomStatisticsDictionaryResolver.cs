/*
 * Json.NET contract resolver that, for dictionaries keyed by an enum, writes each key as the
 * enum's integer value rather than its name.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

public class CustomStatisticsDictionaryResolver : DefaultContractResolver
{
    protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
    {
        JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);

        Type keyType = contract.DictionaryKeyType;
        if (keyType.BaseType == typeof(Enum))
        {
            contract.DictionaryKeyResolver = delegate (string propName) {
                // A key named after a member whose value is 3 becomes "3".
                return ((int)Enum.Parse(keyType, propName)).ToString();
            };
        }

        return contract;
    }
}
