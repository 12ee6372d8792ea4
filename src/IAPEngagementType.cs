/// <summary>
/// In-app purchase engagement kinds, with NONE as the zero default.
/// </summary>
public enum IAPEngagementType
{
	NONE = 0,
	OVERLAY = 1,
	END_CARD = 2,
	AUTOMATIC = 3,
}
