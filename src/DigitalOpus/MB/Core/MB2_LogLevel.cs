/*
 * Logging levels in rising order, from none at 0 to trace at 5.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_LogLevel
	{
		none,
		error,
		warn,
		info,
		debug,
		trace
	}   
}
