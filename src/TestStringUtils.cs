/*
 * Runs fixed input and expected-output checks on StringUtils.FormatNumber and
 * StringUtils.ExtractNumbersChars when the component starts, comparing each result through
 * DebugUtils.AssertEquals and logging start, success or failure banners.
 */
using UnityEngine;

//! Тестирование StringUtils
public class TestStringUtils : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        try
        {
            Debug.Log("=====       Test started         =====");
            testFormatNumber(0, 1, ' ', "0");
            testFormatNumber(1000, 3, ' ', "1 000");
            testFormatNumber(8888, 3, ',', "8,888");
            testFormatNumber(100000, 3, '-', "100-000");
            // Groups are counted from the right, so 99999 in pairs leaves a single leading digit:
            // 9_99_99.
            testFormatNumber(99999, 2, '_', "9_99_99");

            testExtractStringNumbers("123", "123");
            testExtractStringNumbers("1 123,00", "1 123,00");
            testExtractStringNumbers(" 123 123.00 ", "123 123.00");
            testExtractStringNumbers(".00", "00");
            testExtractStringNumbers(" ., ", string.Empty);
            testExtractStringNumbers("abc", string.Empty);
            // Extraction is expected to stop at the first letter, so anything after "abc" is
            // dropped even when it is a separator.
            testExtractStringNumbers("123abc", "123");
            testExtractStringNumbers("123abc,.", "123");
            testExtractStringNumbers("123 000abc,.", "123 000");

            Debug.Log("===== Test completed successfull =====");
        }
        catch
        {
            Debug.Log("=====       Test failed          =====");
            // Rethrows the original exception after the failure banner, so the failure is not
            // swallowed.
            throw;
        }
    }

    private void testFormatNumber(int value, int groupBy, char separator, string excpectedResult)
    {
        string result = StringUtils.FormatNumber(value, groupBy, separator);
        DebugUtils.AssertEquals(excpectedResult, result);
    }

    private void testExtractStringNumbers(string aInput, string aExcpectedResult)
    {
        string result = StringUtils.ExtractNumbersChars(aInput);
        DebugUtils.AssertEquals(aExcpectedResult, result);
    }
}
