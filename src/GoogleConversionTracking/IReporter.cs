/*
 * Declares a reporter that sends a conversion with a label, value and repeat flag, and turns
 * automated usage reporting on or off for a conversion ID.
 */
namespace GoogleConversionTracking
{
	public interface IReporter
	{
		void ReportWithConversionID (string conversionID, string label, string value, bool isRepeatable);

		void EnableAutomatedUsageReportingWithConversionID (string conversionID);

		void DisableAutomatedUsageReportingWithConversionID (string conversionID);
	}
}
