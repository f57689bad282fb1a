/*
 * Validation depth, numbered from none at 0 through quick to robust at 2.
 */
namespace DigitalOpus.MB.Core
{
	public enum MB2_ValidationLevel
	{
		none,
		quick,
		robust
	}   
}
