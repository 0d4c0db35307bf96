/*
 * Defines the two serialized formats a caller can choose: binary or document.
 */
namespace Wellevia
{
	public enum SerializedFormat
	{
		Binary,
		Document
	}
}
