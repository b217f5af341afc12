/*
 * Tags a report; Report puts its name in brackets before the message.
 */
namespace TalviNia
{
	public enum ExceptionMonitorType
	{
		Other,
	}
}
