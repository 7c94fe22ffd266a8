using System.Collections.Generic;

/// <summary>
/// Two key dictionary.
/// </summary>
public class TwoKeyDictionary<K1, K2, T> : Dictionary<K1, Dictionary<K2, T>>
{

}
