// What an enemy is doing; NotActive is the default.
public enum EnemyState {
	NotActive,
	Active,
	Dead,
	Regrouping,
	Restart,
	StaticAttacking,
	StaticAttackingHard,
	FollowAttacking,
	FollowAttackingHard,
	FollowShooting,
	Bouncy,
	Pathing,
	HangingHard
}
