/*
 * Lifecycle states of a task, from Pending through Terminated.
 */
namespace Ixbera.Base.Async
{
	public enum TaskStatus : ulong
	{
		Pending,
		Executing,
		Suspended,
		Cancelled,
		Terminated
	}
}
