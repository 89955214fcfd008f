// A component that a cheat can solve: GetNames lists the cheat names it answers to.
public interface ICheats
{
	string[] GetNames();
	void CheatSolvedGame(string cheat);
}
