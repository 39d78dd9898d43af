/// <summary>
/// Campaign choices, with Any first so it is the default value.
/// </summary>
public enum DLC_Campaign
{
    Any,
	BaseGame, 
	Halloween
}
