using UnityEngine;

/// <summary>
/// UniRate market type.
/// </summary>
public enum UniRateMarketType
{
	/// <summary>
	/// The numbers are set explicitly, so stored or serialized values stay the same if the entries
	/// are reordered.
	/// </summary>
	GooglePlay = 0,
	AmazonAppstore = 1,
}
