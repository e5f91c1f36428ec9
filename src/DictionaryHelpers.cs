/*
 * Reads a dictionary entry as the requested type, converting it when the stored object has another
 * type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public static class DictionaryHelpers
{
	/// <summary>
	/// Returns false for a missing key or a null value. A string "42" converts to the int 42, while
	/// 300 requested as a byte overflows, so the method returns false and leaves value at its
	/// default.
	/// </summary>
	public static bool TryGetValueAs<T>(Dictionary<string, object> values, string key, out T value)
	{
		value = default(T);
		if (!values.TryGetValue(key, out object raw) || raw == null)
		{
			return false;
		}
		if (raw is T typed)
		{
			value = typed;
			return true;
		}
		try
		{
			value = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
			return true;
		}
		catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
		{
			return false;
		}
	}
}
