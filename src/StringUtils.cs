using System;
using System.Text;

public static class StringUtils {
	/// <summary>
	/// Groups the digits from the right, for example 1000 with groupBy 3 and ' ' gives "1 000".
	/// </summary>
	public static string FormatNumber(int value, int groupBy, char separator) {
		string digits = Math.Abs((long)value).ToString();
		StringBuilder sb = new StringBuilder();
		if (value < 0)
			sb.Append('-');
		for (int i = 0; i < digits.Length; ++i) {
			if (i > 0 && (digits.Length - i) % groupBy == 0)
				sb.Append(separator);
			sb.Append(digits[i]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Takes the text before the first letter and drops the spaces and punctuation at both ends,
	/// for example " 123 000abc,." gives "123 000".
	/// </summary>
	public static string ExtractNumbersChars(string text) {
		int end = 0;
		while (end < text.Length && !char.IsLetter(text[end]))
			end++;
		int begin = 0;
		while (begin < end && !char.IsDigit(text[begin]))
			begin++;
		while (end > begin && !char.IsDigit(text[end - 1]))
			end--;
		return text.Substring(begin, end - begin);
	}

	public static bool IsEmptyOrZero(string text) {
		return string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// True only for a name the enum defines; numbers and unknown names give false.
	/// </summary>
	public static bool TryParseEnum<T>(string text, out T value) where T : struct {
		if (text != null && Enum.IsDefined(typeof(T), text)) {
			value = (T)Enum.Parse(typeof(T), text);
			return true;
		}
		value = default(T);
		return false;
	}
}
