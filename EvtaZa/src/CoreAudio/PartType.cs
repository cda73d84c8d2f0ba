/*
 * Names two part kinds, Connector and Subunit.
 */
namespace EvtaZa.CoreAudio
{
	public enum PartType
	{
		Connector,
		Subunit
	}
}
