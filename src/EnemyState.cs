/*
 * What an enemy is doing; None comes first so an unset state is None.
 */
public enum EnemyState
{
    None,
    Idle,
    Chasing,
    Kiting,
    Rushing
}
