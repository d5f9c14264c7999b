namespace TeoSchool;

/// <summary>
/// Provides extension methods for working with dictionaries in the TeoSchool application.
/// This class contains utility methods that extend the functionality of standard
/// .NET dictionary operations.
/// </summary>
public static class DictionaryExtensions
{
    /// <summary>
    /// Retrieves the value associated with the specified key from the dictionary.
    /// If the key is not found, returns the default value for the value type.
    /// This method provides a safe way to access dictionary values without
    /// throwing exceptions for missing keys.
    /// </summary>
    /// <typeparam name="T">The type of keys in the dictionary.</typeparam>
    /// <typeparam name="TValue">The type of values in the dictionary. Must be a reference type.</typeparam>
    /// <param name="dictionary">The dictionary to search in.</param>
    /// <param name="key">The key to search for.</param>
    /// <returns>
    /// The value associated with the specified key if found; otherwise,
    /// the default value for the value type (null for reference types).
    /// </returns>
    public static TValue? GetValueOrDefault<T, TValue>(this IDictionary<T, TValue> dictionary, T key)
        where TValue : class
    {
        // A missing key yields null because TValue must be a reference type. A key stored with a
        // null value also yields null, so callers cannot tell the two cases apart.
        var value = dictionary.TryGetValue(key, out var theValue)
            ? theValue
            : default;
        return value;
    }
}
