/*
 * Replaces "[m]" and "[m-rp]" markers that follow a number with the Russian word for metres in the
 * matching grammatical form. CheckNumericValues reads the digits before each marker with
 * CheckNumericValuesHalper. GetNumericValue then picks among three word forms using the number's
 * last one or two digits.
 */
using UnityEngine;

namespace Galvaro.Tools
{
	public class GalvaroTextTool : MonoBehaviour 
	{
		public static string CheckNumericValues (string value)
		{
			int index = 0;
			
			string tag = "[m]";
			// A marker at index 0 is not matched, because IndexOf must return more than 0. Both
			// loops share one counter, so after 11 passes in total an error is logged and the
			// partly converted string is returned. If no digits precede a marker, int.Parse
			// receives an empty string and throws.
			while (value.IndexOf(tag) > 0)
			{
				if (index++ > 10)
				{
					Debug.LogError ("WHILE ERROR!");
					return value;
				}
				
				string numValue = CheckNumericValuesHalper(value, tag);
				// Replace rewrites every occurrence of that number plus marker in one pass; for
				// example "5[m]" becomes "5 метров".
				value = value.Replace(numValue + tag, numValue + " " + NumericValue_Meter(int.Parse(numValue)));
			}
			
			tag = "[m-rp]";
			while (value.IndexOf(tag) > 0)
			{
				if (index++ > 10)
				{
					Debug.LogError ("WHILE ERROR!");
					return value;
				}
				
				string numValue = CheckNumericValuesHalper(value, tag);
				value = value.Replace(numValue + tag, numValue + " " + NumericValue_MeterRP(int.Parse(numValue)));
			}

			return value;
		}
		
		static string CheckNumericValuesHalper (string value, string tag)
		{
			string num = string.Empty;
			for (int i = value.IndexOf(tag) - 1; i >= 0; i--)
			{
				if (char.IsDigit(value[i]))
					num = value[i] + num;
				else
					break;
			}
			return num;
		}
		
		public static string NumericValue_Meter (int val)
		{
			return GetNumericValue (val, "метр", "метра", "метров");
		}
		
		public static string NumericValue_MeterRP (int val)
		{
			return GetNumericValue (val, "метра", "метров", "метров");
		}
		
		public static string GetNumericValue (int val, string str_1, string str_2, string str_5)
		{
			if (val % 10 == 0)
				return str_5;
			
			// Examples: 11 to 19 give str_5, 21 gives str_1, 23 gives str_2, and 25 gives str_5.
			if (val % 100 > 10 && val % 100 < 20)
				return str_5;
			
			if (val % 10 == 1)
				return str_1;
			
			if (val % 10 > 1 && val % 10 < 5)
				return str_2;
			
			return str_5;
		}
	}
}
