/*
 * Receives each log record to be written.
 */
namespace Ixbera.Base
{
	public interface ILogWriter
	{
		void Write(LogRecord record);
	}
}
