// MainStoryUI indexes its lock array by these values: 0 normal, 1 hard, 2 nightmare.
public enum GameDifficulty
{
    normal,
    hard,
    nightmare,
}
