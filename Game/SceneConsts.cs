/// <summary>
/// Integer scene identifiers: lobby 0, collection 1, game 2 and shared UI 3.
/// </summary>
public static class SceneConsts
{
	public const int Lobby = 0;
	public const int Collection = 1;
	public const int Game = 2;
	public static int SharedUi = 3;
}
