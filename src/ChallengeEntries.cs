/// <summary>
/// Lists the kinds of challenge goals and the player transformation states.
/// </summary>
public enum ChallengeType
{
	DEFEAT_NUMBER_OF_BACTERIAS, 
	REACH_DISTANCE, 
	COLLECT_BOOSTERS,
	AVOID_POLICE_CAR,
	AVOID_SMOKING_PIPES
}

public enum PlayerTransformation
{
	JETPACK,
	JETPACK_SHOOTING
}
