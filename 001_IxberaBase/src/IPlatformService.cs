/*
 * Platform operations needed by the library, currently clipboard copy.
 */
namespace Ixbera.Base
{
	public interface IPlatformService
	{
		void CopyToClipboard(string text);
	}
}
