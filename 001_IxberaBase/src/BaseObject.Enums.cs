/*
 * Enumerations for product edition, usage, stage and platform, log severity, and a two-state
 * Logical, all backed by ulong and counted from zero.
 */
namespace Ixbera.Base
{
	public enum ProductEdition : ulong
	{
		None,
		Lite,
		Pro,
		Max,
		Standard,
		Enterprise,
		Development
	}

	public enum ProductUsage : ulong
	{
		None,
		Development,
		Educational,
		Commercial,
		Individual,
		Sales,
		Trial
	}

	public enum ProductStage : ulong
	{
		None,
		Development,
		Preview,
		Alpha,
		Beta,
		Stable
	}

	public enum ProductPlatform : ulong
	{
		None,
		Windows,
		Linux,
		Mac
	}

	public enum LogCategory : ulong
	{
		Debug,
		Report,
		Warning,
		Failure,
		Exception
	}

	public enum Logical : ulong
	{
		False,
		True
	}
}
